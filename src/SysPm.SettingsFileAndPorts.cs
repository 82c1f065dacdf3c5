/*
 * Copies, compares, saves and loads the AppInfo settings record, and finds the serial ports that
 * the connection screens offer. PmDeepCopy, PmCompare and the per-tab compares walk the same
 * settings field by field, so adding a setting means updating each of them. The XML pair
 * serializes AppInfo with XmlSerializer, to APP_INFO_XML by default. GetCOMInfo merges port names
 * from SerialPort and the registry and calls GetUsbComNo, which fills USBComList and MaxUSBCom. It
 * then builds the shared ComList and MaxCom tables that SetCOMComboBox reads, so GetCOMInfo must
 * run before the combo boxes are filled. ConnectUSB closes any non-USB link, then opens the USB
 * port found by GetUsbComNo, or falls back to a dummy connection when bDmyEnable is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Management;
using System.Xml;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.IO.Ports;
using System.Xaml;
#region
using DS60MUComm;
#endregion

namespace DS60MUApp
{
    internal partial class SysPm
    {

        /// <summary>
        /// メモリの実体のコンテンツをコピー関
        /// </summary>
        /// <param name="src">ソース</param>
        /// <param name="dst">コピー先</param>
        public static void PmDeepCopy(AppInfo src, ref AppInfo dst)
        {
            // Fields are copied one at a time, so a field added to AppInfo is not copied until it
            // is listed here. Fields not listed, such as ComTimeOut, ComTimeOut2 and sComNoUSB,
            // keep dst's own values.
            dst.bAutoConnectFlg = src.bAutoConnectFlg;
            dst.AutoConnect = src.AutoConnect;
            dst.LastConnect = src.LastConnect;
            dst.sComNo232c = src.sComNo232c;
            dst.BaudRate232c = src.BaudRate232c;
            dst.DataBits232c = src.DataBits232c;
            dst.StopBits232c = src.StopBits232c;
            dst.Parity232c = src.Parity232c;
            dst.handshake232c = src.handshake232c;
            dst.sComNo422 = src.sComNo422;
            dst.BaudRate422 = src.BaudRate422;
            dst.DataBits422 = src.DataBits422;
            dst.Parity422 = src.Parity422;
            dst.handshake422 = src.handshake422;
            dst.Station422 = src.Station422;
            dst.Wires422 = src.Wires422;
            dst.TR422 = src.TR422;
            dst.IPv4Address = src.IPv4Address;
            dst.IPv4Port = src.IPv4Port;
            dst.IPv6Address = src.IPv6Address;
            dst.IPv6Port = src.IPv6Port;
            dst.wOpeMode = src.wOpeMode;
            dst.wCMPTIF = src.wCMPTIF;
            dst.wBaudRate232c = src.wBaudRate232c;
            dst.wDataBits232c = src.wDataBits232c;
            dst.wStopBits232c = src.wStopBits232c;
            dst.wParity232c = src.wParity232c;
            dst.wHandshake232c = src.wHandshake232c;
            dst.wStationNo = src.wStationNo;
            dst.wBaudRate422 = src.wBaudRate422;
            dst.wDataBits422 = src.wDataBits422;
            dst.wStopBits422 = src.wStopBits422;
            dst.wParity422 = src.wParity422;
            dst.wWires422 = src.wWires422;
            dst.wTR422 = src.wTR422;
            dst.wbIPv4Enable = src.wbIPv4Enable;
            dst.wIPv4Address = src.wIPv4Address;
            dst.wIPv4Subnet = src.wIPv4Subnet;
            dst.wIPv4DefaultGateWay = src.wIPv4DefaultGateWay;
            dst.wbIPv6Enable = src.wbIPv6Enable;
            dst.wbIPv6RAEnable = src.wbIPv6RAEnable;
            dst.wIPv6Address = src.wIPv6Address;
            dst.wIPv6PrefixLength = src.wIPv6PrefixLength;
            dst.wIPv6DefaultGateway = src.wIPv6DefaultGateway;
            dst.wbIPPort2020 = src.wbIPPort2020;
            dst.wbIPPort2021 = src.wbIPPort2021;
            dst.wAnt0 = src.wAnt0;
            dst.wbExtPwAnt0 = src.wbExtPwAnt0;
            dst.wBaudRateAnt0 = src.wBaudRateAnt0;
            dst.wDataBitsAnt0 = src.wDataBitsAnt0;
            dst.wStopBitsAnt0 = src.wStopBitsAnt0;
            dst.wParityAnt0 = src.wParityAnt0;
            dst.wStationAnt0 = src.wStationAnt0;
            dst.wWires422Ant0 = src.wWires422Ant0;
            dst.wTRAnt0 = src.wTRAnt0;
            dst.wResMethAnt0 = src.wResMethAnt0;
            dst.wAnt0UHFDCommDIF = src.wAnt0UHFDCommDIF;
            dst.wAnt1 = src.wAnt1;
            dst.wbExtPwAnt1 = src.wbExtPwAnt1;
            dst.wBaudRateAnt1 = src.wBaudRateAnt1;
            dst.wDataBitsAnt1 = src.wDataBitsAnt1;
            dst.wStopBitsAnt1 = src.wStopBitsAnt1;
            dst.wParityAnt1 = src.wParityAnt1;
            dst.wStationAnt1 = src.wStationAnt1;
            dst.wWires422Ant1 = src.wWires422Ant1;
            dst.wTRAnt1 = src.wTRAnt1;
            dst.wResMethAnt1 = src.wResMethAnt1;
            dst.wAnt1UHFDCommDIF = src.wAnt1UHFDCommDIF;
            dst.wAnt0Mode = src.wAnt0Mode;
            dst.wAnt1Mode = src.wAnt1Mode;
            dst.wComMeth = src.wComMeth;
            dst.wRespMeth = src.wRespMeth;
            dst.wAnt0Addr = src.wAnt0Addr;
            dst.wAnt0OffAddr = src.wAnt0OffAddr;
            dst.wAnt0Speed = src.wAnt0Speed;
            dst.wAnt1Addr = src.wAnt1Addr;
            dst.wAnt1OffAddr = src.wAnt1OffAddr;
            dst.wAnt1Speed = src.wAnt1Speed;
            dst.wCommandByteTimeout = src.wCommandByteTimeout;
            dst.wbTrg0Active = src.wbTrg0Active;
            dst.wbTrg1Active = src.wbTrg1Active;
            dst.wbRunActive = src.wbRunActive;
            dst.wbNotifyLogSave = src.wbNotifyLogSave;
            dst.wbWarningLogSave = src.wbWarningLogSave;
            dst.wbErrorLogSave = src.wbErrorLogSave;
            dst.wbPasswordEnabled = src.wbPasswordEnabled;
        }
        /// <summary>
        /// 設定画面入力値のバッファを比較	
        /// </summary>
        /// <param name="ap">比較対象1</param>
        /// <param name="orig">比較対象2</param>
        /// <returns></returns>
        public static bool PmCompare(AppInfo ap, AppInfo orig)
        {
            // Every check runs with no early return, and any one difference leaves b false. The
            // field list mirrors PmDeepCopy, so the two methods must change together.
            bool b = true;
            if (ap.bAutoConnectFlg != orig.bAutoConnectFlg) { b = false; }
            if (ap.AutoConnect != orig.AutoConnect) { b = false; }
            if (ap.LastConnect != orig.LastConnect) { b = false; }
            if (ap.sComNo232c != orig.sComNo232c) { b = false; }
            if (ap.BaudRate232c != orig.BaudRate232c) { b = false; }
            if (ap.DataBits232c != orig.DataBits232c) { b = false; }
            if (ap.StopBits232c != orig.StopBits232c) { b = false; }
            if (ap.Parity232c != orig.Parity232c) { b = false; }
            if (ap.handshake232c != orig.handshake232c) { b = false; }
            if (ap.sComNo422 != orig.sComNo422) { b = false; }
            if (ap.BaudRate422 != orig.BaudRate422) { b = false; }
            if (ap.DataBits422 != orig.DataBits422) { b = false; }
            if (ap.Parity422 != orig.Parity422) { b = false; }
            if (ap.handshake422 != orig.handshake422) { b = false; }
            if (ap.Station422 != orig.Station422) { b = false; }
            if (ap.Wires422 != orig.Wires422) { b = false; }
            if (ap.TR422 != orig.TR422) { b = false; }
            if (ap.IPv4Address != orig.IPv4Address) { b = false; }
            if (ap.IPv4Port != orig.IPv4Port) { b = false; }
            if (ap.IPv6Address != orig.IPv6Address) { b = false; }
            if (ap.IPv6Port != orig.IPv6Port) { b = false; }
            if (ap.wOpeMode != orig.wOpeMode) { b = false; }
            if (ap.wCMPTIF != orig.wCMPTIF) { b = false; }
            if (ap.wBaudRate232c != orig.wBaudRate232c) { b = false; }
            if (ap.wDataBits232c != orig.wDataBits232c) { b = false; }
            if (ap.wStopBits232c != orig.wStopBits232c) { b = false; }
            if (ap.wParity232c != orig.wParity232c) { b = false; }
            if (ap.wHandshake232c != orig.wHandshake232c) { b = false; }
            if (ap.wStationNo != orig.wStationNo) { b = false; }
            if (ap.wBaudRate422 != orig.wBaudRate422) { b = false; }
            if (ap.wDataBits422 != orig.wDataBits422) { b = false; }
            if (ap.wStopBits422 != orig.wStopBits422) { b = false; }
            if (ap.wParity422 != orig.wParity422) { b = false; }
            if (ap.wWires422 != orig.wWires422) { b = false; }
            if (ap.wTR422 != orig.wTR422) { b = false; }
            if (ap.wbIPv4Enable != orig.wbIPv4Enable) { b = false; }
            if (ap.wIPv4Address != orig.wIPv4Address) { b = false; }
            if (ap.wIPv4Subnet != orig.wIPv4Subnet) { b = false; }
            if (ap.wIPv4DefaultGateWay != orig.wIPv4DefaultGateWay) { b = false; }
            if (ap.wbIPv6Enable != orig.wbIPv6Enable) { b = false; }
            if (ap.wbIPv6RAEnable != orig.wbIPv6RAEnable) { b = false; }
            if (ap.wIPv6Address != orig.wIPv6Address) { b = false; }
            if (ap.wIPv6PrefixLength != orig.wIPv6PrefixLength) { b = false; }
            if (ap.wIPv6DefaultGateway != orig.wIPv6DefaultGateway) { b = false; }
            if (ap.wbIPPort2020 != orig.wbIPPort2020) { b = false; }
            if (ap.wbIPPort2021 != orig.wbIPPort2021) { b = false; }
            if (ap.wAnt0 != orig.wAnt0) { b = false; }
            if (ap.wbExtPwAnt0 != orig.wbExtPwAnt0) { b = false; }
            if (ap.wBaudRateAnt0 != orig.wBaudRateAnt0) { b = false; }
            if (ap.wDataBitsAnt0 != orig.wDataBitsAnt0) { b = false; }
            if (ap.wStopBitsAnt0 != orig.wStopBitsAnt0) { b = false; }
            if (ap.wParityAnt0 != orig.wParityAnt0) { b = false; }
            if (ap.wStationAnt0 != orig.wStationAnt0) { b = false; }
            if (ap.wWires422Ant0 != orig.wWires422Ant0) { b = false; }
            if (ap.wTRAnt0 != orig.wTRAnt0) { b = false; }
            if (ap.wResMethAnt0 != orig.wResMethAnt0) { b = false; }
            if (ap.wAnt0UHFDCommDIF != orig.wAnt0UHFDCommDIF) { b = false; }
            if (ap.wAnt1 != orig.wAnt1) { b = false; }
            if (ap.wbExtPwAnt1 != orig.wbExtPwAnt1) { b = false; }
            if (ap.wBaudRateAnt1 != orig.wBaudRateAnt1) { b = false; }
            if (ap.wDataBitsAnt1 != orig.wDataBitsAnt1) { b = false; }
            if (ap.wStopBitsAnt1 != orig.wStopBitsAnt1) { b = false; }
            if (ap.wParityAnt1 != orig.wParityAnt1) { b = false; }
            if (ap.wStationAnt1 != orig.wStationAnt1) { b = false; }
            if (ap.wWires422Ant1 != orig.wWires422Ant1) { b = false; }
            if (ap.wTRAnt1 != orig.wTRAnt1) { b = false; }
            if (ap.wResMethAnt1 != orig.wResMethAnt1) { b = false; }
            if (ap.wAnt1UHFDCommDIF != orig.wAnt1UHFDCommDIF) { b = false; }
            if (ap.wAnt0Mode != orig.wAnt0Mode) { b = false; }
            if (ap.wAnt1Mode != orig.wAnt1Mode) { b = false; }
            if (ap.wComMeth != orig.wComMeth) { b = false; }
            if (ap.wRespMeth != orig.wRespMeth) { b = false; }
            if (ap.wAnt0Addr != orig.wAnt0Addr) { b = false; }
            if (ap.wAnt0OffAddr != orig.wAnt0OffAddr) { b = false; }
            if (ap.wAnt0Speed != orig.wAnt0Speed) { b = false; }
            if (ap.wAnt1Addr != orig.wAnt1Addr) { b = false; }
            if (ap.wAnt1OffAddr != orig.wAnt1OffAddr) { b = false; }
            if (ap.wAnt1Speed != orig.wAnt1Speed) { b = false; }
            if (ap.wCommandByteTimeout != orig.wCommandByteTimeout) { b = false; }
            if (ap.wbTrg0Active != orig.wbTrg0Active) { b = false; }
            if (ap.wbTrg1Active != orig.wbTrg1Active) { b = false; }
            if (ap.wbRunActive != orig.wbRunActive) { b = false; }
            if (ap.wbNotifyLogSave != orig.wbNotifyLogSave) { b = false; }
            if (ap.wbWarningLogSave != orig.wbWarningLogSave) { b = false; }
            if (ap.wbErrorLogSave != orig.wbErrorLogSave) { b = false; }
            if (ap.wbPasswordEnabled != orig.wbPasswordEnabled) { b = false; }
            return b;
        }
        /// <summary>
		/// 画面４の各タブで設定切替（modはENUM）
		/// </summary>
		/// <param name="ap">比較対象1</param>
		/// <param name="orig">比較対象2</param>
		/// <returns></returns>
		public static bool Pm4SettingCompare(AppInfo ap, AppInfo orig, EmTabType emType)
        {
            // Only the block for the given tab runs. Any other EmTabType value skips all checks
            // and returns true. b is never reset, so once one group differs, each later group's
            // debug line is also written. For example, a changed wParity232c logs the RS232C line,
            // the RS422 line and the IP line.
            bool b = true;

            //HOSTタブ
            if (emType == EmTabType.HOST)
            {
                // The HOST tab covers the RS-232C, RS-422, IP and password settings. It does not
                // compare wOpeMode, which is checked in the ANT block.
                if (ap.wBaudRate232c != orig.wBaudRate232c) { b = false; }
                if (ap.wDataBits232c != orig.wDataBits232c) { b = false; }
                if (ap.wStopBits232c != orig.wStopBits232c) { b = false; }
                if (ap.wParity232c != orig.wParity232c) { b = false; }
                if (ap.wHandshake232c != orig.wHandshake232c) { b = false; }
                if (!b) log.WriteLine("D,Pm4SettingCompare false OPMode or RS232C");
                if (ap.wStationNo != orig.wStationNo) { b = false; }
                if (ap.wBaudRate422 != orig.wBaudRate422) { b = false; }
                if (ap.wDataBits422 != orig.wDataBits422) { b = false; }
                if (ap.wStopBits422 != orig.wStopBits422) { b = false; }
                if (ap.wParity422 != orig.wParity422) { b = false; }
                if (ap.wWires422 != orig.wWires422) { b = false; }
                if (ap.wTR422 != orig.wTR422) { b = false; }
                if (!b) log.WriteLine("D,Pm4SettingCompare false RS422");
                if (ap.wbIPv4Enable != orig.wbIPv4Enable) { b = false; }
                if (ap.wIPv4Address != orig.wIPv4Address) { b = false; }
                if (ap.wIPv4Subnet != orig.wIPv4Subnet) { b = false; }
                if (ap.wIPv4DefaultGateWay != orig.wIPv4DefaultGateWay) { b = false; }
                if (ap.wbIPv6Enable != orig.wbIPv6Enable) { b = false; }
                if (ap.wbIPv6RAEnable != orig.wbIPv6RAEnable) { b = false; }
                // The IPv6 address, prefix length and gateway count only when ap has RA switched
                // off. With RA on, differences in those three fields are ignored. Turning RA on or
                // off still counts, because wbIPv6RAEnable is compared just above.
                if (ap.wbIPv6RAEnable == false)
                {
                    if (ap.wIPv6Address != orig.wIPv6Address) { b = false; }
                    if (ap.wIPv6PrefixLength != orig.wIPv6PrefixLength) { b = false; }
                    if (ap.wIPv6DefaultGateway != orig.wIPv6DefaultGateway) { b = false; }
                }
                if (ap.wbIPPort2020 != orig.wbIPPort2020) { b = false; }
                if (ap.wbIPPort2021 != orig.wbIPPort2021) { b = false; }
                if (ap.wbPasswordEnabled != orig.wbPasswordEnabled) { b = false; }
                if (!b) log.WriteLine("D,Pm4SettingCompare false IPv4 or IPv6");
            }
            //その他アンテナタブ
            if (emType == EmTabType.ANT)
            {
                // The operation mode and compatibility interface belong to the ANT tab, and they
                // are counted before the ANT0 log line.
                if (ap.wOpeMode != orig.wOpeMode) { b = false; }
                if (ap.wCMPTIF != orig.wCMPTIF) { b = false; }
                if (ap.wAnt0 != orig.wAnt0) { b = false; }
                if (ap.wbExtPwAnt0 != orig.wbExtPwAnt0) { b = false; }
                if (ap.wBaudRateAnt0 != orig.wBaudRateAnt0) { b = false; }
                if (ap.wDataBitsAnt0 != orig.wDataBitsAnt0) { b = false; }
                if (ap.wStopBitsAnt0 != orig.wStopBitsAnt0) { b = false; }
                if (ap.wParityAnt0 != orig.wParityAnt0) { b = false; }
                if (ap.wStationAnt0 != orig.wStationAnt0) { b = false; }
                if (ap.wWires422Ant0 != orig.wWires422Ant0) { b = false; }
                if (ap.wTRAnt0 != orig.wTRAnt0) { b = false; }
                if (ap.wResMethAnt0 != orig.wResMethAnt0) { b = false; }
                // The UHF direct-communication field counts only when ap's antenna 0 mode is
                // UHFDirectCommunication. ap's mode decides this, not orig's. A change of mode is
                // caught separately below.
                if (ap.wAnt0Mode == EmAntMode.UHFDirectCommunication && ap.wAnt0UHFDCommDIF != orig.wAnt0UHFDCommDIF) { b = false; }
                if (!b) log.WriteLine("D,Pm4SettingCompare false ANT0");
                if (ap.wAnt1 != orig.wAnt1) { b = false; }
                if (ap.wbExtPwAnt1 != orig.wbExtPwAnt1) { b = false; }
                if (ap.wBaudRateAnt1 != orig.wBaudRateAnt1) { b = false; }
                if (ap.wDataBitsAnt1 != orig.wDataBitsAnt1) { b = false; }
                if (ap.wStopBitsAnt1 != orig.wStopBitsAnt1) { b = false; }
                if (ap.wParityAnt1 != orig.wParityAnt1) { b = false; }
                if (ap.wStationAnt1 != orig.wStationAnt1) { b = false; }
                if (ap.wWires422Ant1 != orig.wWires422Ant1) { b = false; }
                if (ap.wTRAnt1 != orig.wTRAnt1) { b = false; }
                if (ap.wResMethAnt1 != orig.wResMethAnt1) { b = false; }
                // Antenna 1 uses the same rule as antenna 0: its UHF direct-communication field
                // counts only when ap's antenna 1 mode is UHFDirectCommunication.
                if (ap.wAnt1Mode == EmAntMode.UHFDirectCommunication && ap.wAnt1UHFDCommDIF != orig.wAnt1UHFDCommDIF) { b = false; }
                if (!b) log.WriteLine("D,Pm4SettingCompare false ANT1");
                // The modes, communication and response methods, addresses and speeds are checked
                // after the ANT1 log line. A difference found only here writes just the last ANT
                // line.
                if (ap.wAnt0Mode != orig.wAnt0Mode) { b = false; }
                if (ap.wAnt1Mode != orig.wAnt1Mode) { b = false; }
                if (ap.wComMeth != orig.wComMeth) { b = false; }
                if (ap.wRespMeth != orig.wRespMeth) { b = false; }
                if (ap.wAnt0Addr != orig.wAnt0Addr) { b = false; }
                if (ap.wAnt0OffAddr != orig.wAnt0OffAddr) { b = false; }
                if (ap.wAnt0Speed != orig.wAnt0Speed) { b = false; }
                if (ap.wAnt1Addr != orig.wAnt1Addr) { b = false; }
                if (ap.wAnt1OffAddr != orig.wAnt1OffAddr) { b = false; }
                if (ap.wAnt1Speed != orig.wAnt1Speed) { b = false; }
                if (!b) log.WriteLine("D,Pm4SettingCompare false other ANTNNA");
            }
            //ｅｔｃタブ
            if (emType == EmTabType.ETC)
            {
                // The ETC tab covers the command byte timeout, the trigger and run flags, and the
                // log-save flags.
                if (ap.wCommandByteTimeout != orig.wCommandByteTimeout) { b = false; }
                if (ap.wbTrg0Active != orig.wbTrg0Active) { b = false; }
                if (ap.wbTrg1Active != orig.wbTrg1Active) { b = false; }
                if (ap.wbRunActive != orig.wbRunActive) { b = false; }
                if (ap.wbNotifyLogSave != orig.wbNotifyLogSave) { b = false; }
                if (ap.wbWarningLogSave != orig.wbWarningLogSave) { b = false; }
                if (ap.wbErrorLogSave != orig.wbErrorLogSave) { b = false; }
                if (!b) log.WriteLine("D,Pm4SettingCompare false");
            }
            return b;
        }
        /// <summary>
        /// Checks a subset of the ANT tab: the operation mode, compatibility interface, antenna
        /// selection, external power, modes, UHF direct field and methods. Per-antenna serial
        /// parameters, addresses and speeds are not compared, and the debug line is written at most
        /// once.
        /// </summary>
        public static bool PmAntBaseCompare(AppInfo ap, AppInfo orig)
        {
            bool b = true;
            if (ap.wOpeMode != orig.wOpeMode) { b = false; }
            if (ap.wCMPTIF != orig.wCMPTIF) { b = false; }
            if (ap.wAnt0 != orig.wAnt0) { b = false; }
            if (ap.wbExtPwAnt0 != orig.wbExtPwAnt0) { b = false; }
            if (ap.wAnt0Mode != orig.wAnt0Mode) { b = false; }
            if (ap.wAnt0Mode == EmAntMode.UHFDirectCommunication && ap.wAnt0UHFDCommDIF != orig.wAnt0UHFDCommDIF) { b = false; }
            if (ap.wAnt1 != orig.wAnt1) { b = false; }
            if (ap.wbExtPwAnt1 != orig.wbExtPwAnt1) { b = false; }
            if (ap.wAnt1Mode != orig.wAnt1Mode) { b = false; }
            if (ap.wAnt1Mode == EmAntMode.UHFDirectCommunication && ap.wAnt1UHFDCommDIF != orig.wAnt1UHFDCommDIF) { b = false; }
            if (ap.wComMeth != orig.wComMeth) { b = false; }
            if (ap.wRespMeth != orig.wRespMeth) { b = false; }
            if (!b) log.WriteLine("D,PmAntBaseCompare false");
            return b;
        }
        /// <summary>
        /// アプリケーション情報をxmlファイルから読み込む
        /// 読み込めなかったらそのままパラメータを利用
        /// </summary>
        /// <param name="appinfo">ref AppInfo</param>
        /// <param name="APP_INFO_XML_path">xmlファイルパス</param>
        /// <returns></returns>
        public static bool ReadAppInfoXMLData(ref AppInfo appinfo)
        {
            // The two timeouts are saved first because the inner overload can replace appinfo with
            // a newly deserialized object. Writing them back keeps the in-memory values whatever
            // the file contains.
            int ttout = appinfo.ComTimeOut;
            int ttoutsta = appinfo.ComTimeOut2;

            bool ret = ReadAppInfoXMLData(ref appinfo, APP_INFO_XML);

            appinfo.ComTimeOut = ttout;
            appinfo.ComTimeOut2 = ttoutsta;

            return ret;
        }
        public static bool ReadAppInfoXMLData(ref AppInfo appinfo, string APP_INFO_XML_path)
        {
            // When the file is missing, appinfo is left untouched and the caller keeps the values
            // it passed in.
            if (!File.Exists(APP_INFO_XML_path))
                return false;
            bool bRet = true;

            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(AppInfo));
            using (var fs = new FileStream(APP_INFO_XML_path, FileMode.Open))
            {
                try
                {
                    // On success, appinfo points to a new object built by XmlSerializer. Fields
                    // with no element in the file keep the defaults that AppInfo's parameterless
                    // constructor gives, not the caller's earlier values.
                    appinfo = (AppInfo)serializer.Deserialize(fs);
                }
                catch (Exception ex)
                {
                    // If deserialization fails, the assignment never happens, so appinfo keeps its
                    // previous object and false is returned.
                    bRet = false;
                }
            }
            return bRet;
        }

        /// <summary>
        /// アプリケーション情報をxmlファイルへ書き込む
        /// 書き込めなかったらろぐを残す
        /// </summary>
        /// <param name="appinfo">AppInfo</param>
        /// <param name="filepath">xmlファイルパス</param>
        /// <returns></returns>
        public static bool WriteAppInfoXMLData(AppInfo appinfo)
        {
            // Writes to the default settings path, the same path the one-argument reader loads
            // from.
            return WriteAppInfoXMLData(appinfo, APP_INFO_XML);
        }

        public static bool WriteAppInfoXMLData(AppInfo appinfo, string APP_INFO_XML_path)

        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(AppInfo));
            var settings = new XmlWriterSettings();
            // Indented UTF-8 output keeps the settings file readable and editable by hand.
            settings.Indent = true;
            settings.Encoding = System.Text.Encoding.UTF8;
            bool bRet = true;
            // XmlWriter.Create with a path creates the file or overwrites an existing one before
            // serialization starts.
            using (XmlWriter writer = XmlWriter.Create(APP_INFO_XML_path, settings))
            {
                try
                {
                    // A failure while serializing is caught and turned into a false return.
                    serializer.Serialize(writer, appinfo);
                }
                catch (Exception ex)
                {
                    bRet = false;
                }
            }
            return bRet;
        }
        /// <summary>
        /// COM番号取得1
        /// </summary>
        public static string[] GetComPortsFromRegistry()
        {
            // Each value under the SERIALCOMM key holds a port name as its data. The value names
            // are used only to look up that data.
            List<string> ports = new List<string>();

            using (var key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
            {
                // If the key is absent, the result is an empty array.
                if (key != null)
                {
                    foreach (var valueName in key.GetValueNames())
                    {
                        string portName = key.GetValue(valueName).ToString();
                        ports.Add(portName); // 例: COM3
                    }
                }
            }

            return ports.ToArray();
        }
        /// <summary>
        /// COM番号取得2
        /// </summary>
        public static string[] GetComPortsFromWMI()
        {
            List<string> ports = new List<string>();

            // もし保存情報が空だった時にまれにここで引っかかる
            if (ap == null || orig == null)
            {
                return ports.ToArray();
            }

            // Any WMI exception is swallowed. The ports collected before the failure are still
            // returned.
            try
            {
                // 例外エラー対策でnullruleにしたようだが　初期状態で　comオブジェクトにはnull先が入るのでおそらくす群れることになる
                using (var searcher = new ManagementObjectSearcher(
                            "SELECT DeviceID FROM Win32_SerialPort"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        // Entries with no DeviceID are skipped.
                        if (mo["DeviceID"] != null)
                        {
                            ports.Add(mo["DeviceID"].ToString()); // 例: "COM3"
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 例外は無視
            }

            return ports.ToArray();
        }

        /// <summary>
        /// USB及びComポート番号取得(スタートアップ用)
        /// </summary>
        /// <returns></returns>
        public static int GetCOMInfo()
        {
            //ログ出力
            log.WriteLine("E,Get COM numbers");
            // Retrieve the array of PortName strings
            string[] ports = SerialPort.GetPortNames();
            //不具合が起きた際はここをコメントアウト
            string[] rports = GetComPortsFromRegistry();
            //ログ出力
            log.WriteLine("D,Got COM numbers");

            // Concat keeps duplicates when both sources report the same port. They do no harm,
            // because the matching loop below stops at the first hit for each number.
            var allPorts = ports.Concat(rports);

            // 結合結果配列(COM番号で指定してるため番号に注意)
            string[] distrinctPorts = allPorts.ToArray();

            // GetUsbComNo also rebuilds USBComList and MaxUSBCom, which the loop below uses.
            // ap.sComNoUSB is overwritten only when exactly one USB port was found. An empty
            // result leaves the earlier value.
            string USBComPortNum = GetUsbComNo(strUSBVendorID, strUSBProductID);
            if (USBComPortNum != "")
            {
                ap.sComNoUSB = USBComPortNum;
            }


            //ComNoデータ初期化
            int j = 0;
            // Zeroes the first 50 ComList entries so that numbers from an earlier scan cannot
            // remain.
            for (j = 0; j < 50; j++)
            {
                ComList[j] = 0;
            }
            j = 0;
            // With no ports at all, ComList stays zeroed and MaxCom becomes 0.
            if (distrinctPorts.Length >= 1)
            {
                string compareCOM = "";
                // Tests COM1 through COM50 in ascending order, so ComList is sorted by number, not
                // by discovery order. Names above COM50, or names not of the form COMn, never
                // appear. Example: ports COM3, COM7 and COM12 with USB port 7 give ComList 3, 12,
                // 0 and j = 2.
                for (int i = 1; i <= 50; i++)
                {
                    bool bUSBFind = false;
                    // Numbers that GetUsbComNo found for the USB device are left out of ComList.
                    for (int k = 0; k < MaxUSBCom; k++)
                    {
                        if (USBComList[k] == i)
                        {
                            bUSBFind = true;
                            break;
                        }
                    }
                    if (!bUSBFind)
                    {
                        compareCOM = "COM" + i.ToString();
                        foreach (string comport in distrinctPorts)
                        {
                            if (comport == compareCOM)
                            {
                                ComList[j] = (byte)i;
                                j = j + 1;
                                break;
                            }
                        }
                        // Keeps a zero in the slot just after the last filled entry.
                        ComList[j] = 0;
                    }
                }
            }
            // MaxCom is the count that SetCOMComboBox loops over.
            MaxCom = j;

            return j;
        }
        public static void SetCOMComboBox(ref ComboBox comboBox, ref string syspm_ComNo)
        {
            // Fills the combo from the first MaxCom ComList entries, skipping the port stored in
            // ap.sComNoUSB. The saved port is selected if it is listed; otherwise the first item
            // is selected.
            string comtext = "";
            string seltext = "";
            bool bFind = false;

            comboBox.Items.Clear();
            // Tag holds the same text as Content, so setting SelectedValue to a port name selects
            // the matching item through SelectedValuePath.
            comboBox.SelectedValuePath = "Tag";
            for (int i = 0; i < MaxCom; i++)
            {
                comtext = "COM" + ComList[i].ToString();
                if (comtext != ap.sComNoUSB)
                {
                    var item = new System.Windows.Controls.ComboBoxItem();
                    item.Content = comtext;
                    item.Tag = comtext;  //値を一致させるため仕込み
                    comboBox.Items.Add(item);
                    if (seltext == "")
                    {
                        seltext = comtext;
                    }
                    if (!bFind && comtext == syspm_ComNo)
                    {
                        bFind = true;
                        seltext = comtext;
                    }

                }
            }

            // Example: items COM3 and COM12 with a saved "COM12" select COM12. A saved "" selects
            // COM3. If there are no items, seltext stays "" and nothing is selected.
            comboBox.SelectedValue = seltext;

            // Only an empty saved value is filled in with the first item. A non-empty saved value
            // that is not listed, such as "COM9", is kept as is, even though the combo shows the
            // first item.
            if (!bFind && syspm_ComNo == "")
            {
                syspm_ComNo = seltext;
            }
        }

        public static void UpdateCOMComboBox()
        {
            // Returns early when no interface tab is selected. Otherwise SelectedValue must be the
            // text of an integer, or Int32.Parse throws.
            if (mainWin.page_ConnectMenu.CTL_ConnectDS60MU.TabInterface.SelectedValue == null) return;

            int i = Int32.Parse(mainWin.page_ConnectMenu.CTL_ConnectDS60MU.TabInterface.SelectedValue.ToString());

            // Both serial combos are refreshed in every case; only the order changes. Value 3
            // refreshes RS-422 first, and every other value refreshes RS-232C first.
            if (i == 2)
            {
                mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectRS232C.SetCOMComboBox();
                mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectRS422.SetCOMComboBox();
            }
            else if (i == 3)
            {
                mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectRS422.SetCOMComboBox();
                mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectRS232C.SetCOMComboBox();
            }
            else
            {
                mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectRS232C.SetCOMComboBox();
                mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectRS422.SetCOMComboBox();
            }
        }
        /// <summary>
        /// USB接続する
        /// </summary>
        public static async Task<bool> ConnectUSB()
        {
            //いったん抜いた上での接続となる。
            if (bConnected == true)
            {
                // When USB is already the connected interface, the method returns true without
                // reopening. Any other interface is closed before the USB open.
                switch (NowIF)
                {
                    case EmConnect.USB:
                        return true;
                    case EmConnect.RS232C:
                        Communication.Comm_Close_Contoroller();
                        break;
                    case EmConnect.RS422:
                        Communication.Comm_Close_Contoroller();
                        break;
                    case EmConnect.IPv4:
                        Communication.Comm_Close_Contoroller();
                        break;
                    case EmConnect.IPv6:
                        Communication.Comm_Close_Contoroller();
                        break;
                }
            }
            // The interface and station number are set before Comm_Open_Contoroller is called.
            // NowIF goes back to None if the open fails.
            string USBCOM = GetUsbComNo(strUSBVendorID, strUSBProductID);
            if (USBCOM != "")
            {
                //COM接続
                ap.sComNoUSB = USBCOM;
                NowIF = EmConnect.USB;
                NowStationNo = 0;
                if (!await Communication.Comm_Open_Contoroller())
                {
                    //接続エラー
                    NowIF = EmConnect.None;
                    return false;
                }
            }
            else if (bDmyEnable)
            {
                //USB接続が出来なかった場合は、ダミーで接続処理の画面を見れるようにしておく
                bConnected = true;
                NowIF = EmConnect.USB;
                NowStationNo = 0;
                mainWin.Title = strMainTitle + Properties.Resources.USBConnectedWithBrakets;
            }
            else
            {
                // With no USB port and no dummy mode, nothing is opened. A non-USB link closed
                // above stays closed.
                return false;
            }

            return true;
        }

        /// <summary>
        ///  USBポート取得
        /// </summary>
        /// <param name="vendorId"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        public static string GetUsbComNo(string vendorId = "04DD", string productId = "A020")
        {
            //ログ出力
            log.WriteLine("E,Get USB connect");
            // With the defaults, the prefix is "USB\VID_04DD&PID_A020", and it is matched with
            // Contains against each device's PNPDeviceID.
            string prefix = @"USB\VID_" + vendorId + "&PID_" + productId;
            string retCom = "";
            //WMIクラス(Win32_PnPEntity)を利用して接続中のデバイスからCOMを取得
            ManagementClass mc = new ManagementClass("Win32_PnPEntity");
            // The count is reset on every call, so USBComList is rebuilt from slot 0. Readers must
            // use only the first MaxUSBCom entries.
            MaxUSBCom = 0;
            foreach (ManagementObject mo in mc.GetInstances())
            {
                string pnpDeviceIDStr = (string)mo.GetPropertyValue("PNPDeviceID");
                string strCaption = (string)mo.GetPropertyValue("Name");
                //VID_と&PID_に引数の値が存在すれば
                if (pnpDeviceIDStr.Contains(prefix))
                {
                    //strCaptionからCOMを取得　
                    int index = strCaption.IndexOf("(COM");
                    if (index < 0)
                    {
                        continue;
                    }
                    // The caption is expected to end in "(COMn)". For "USB Serial Device (COM7)"
                    // this gives "COM7", and the next line stores 7. A caption without "(COM"
                    // is skipped and adds no entry.
                    retCom = strCaption.Substring(index + 1).Replace(")", "");
                    USBComList[MaxUSBCom] = (byte)int.Parse(retCom.Substring(3));
                    MaxUSBCom++;
                }
            }
            // More than one matching device clears the result, so callers see no single USB port.
            // Example: devices on COM5 and COM8 give USBComList 5, 8, MaxUSBCom 2 and a return of
            // "". Both numbers are still left out of ComList.
            if (MaxUSBCom > 1)
            {
                retCom = "";
            }

            //ログ出力
            log.WriteLine("D,Got USB connect " + retCom);
            return retCom;
        }
        //接続エラー用文言取得
        public static string GetMsgNotConnected()
        {
            // Starts with the generic not-found message. The checks below can replace it, and the
            // serial check runs last, so it wins when both flags are set.
            string ret = Properties.Resources.RfidControllerNotFound;
            //互換モード確認 変数内容を組み合わせてエラー起因を解析する
            if (Communication.Com_Get_EtherCompatiFlg())
            {
                ret = Properties.Resources.CompatibilityModeEthernetDisabled;
            }
            if (Communication.Com_Get_SerialCompatiNgFlg())
            {
                // The serial message depends on rap.wCMPTIF: RS422 selects the RS-422 text, and
                // every other value selects the RS-232C text.
                if (rap.wCMPTIF == EmCMPTIF.RS422)
                {
                    ret = Properties.Resources.CompatibilityModeRS422Disabled;
                }
                else
                {
                    ret = Properties.Resources.CompatibilityModeRS232CDisabled;
                }
            }

            return ret;
        }

        private static bool CkNowIfReConnectOk()
        {
            // Only a USB connection returns true. RS-232C, RS-422, IPv4, IPv6 and any value with
            // no case, such as None, return false.
            bool ret = false;
            switch (NowIF)
            {
                case EmConnect.USB:
                    ret = true;
                    break;
                case EmConnect.RS232C:
                    ret = false;
                    break;
                case EmConnect.RS422:
                    ret = false;
                    break;
                case EmConnect.IPv4:
                case EmConnect.IPv6:
                    ret = false;
                    break;
            }

            return ret;
        }
    }
}
