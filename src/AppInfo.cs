//----------------------------------------------------------------------------
// アプリケーション情報クラス
//----------------------------------------------------------------------------

using System;
using System.IO.Ports;

namespace DS60MUApp
{
    /// <summary>
    /// DS60MU通信制御AppInfo
    /// </summary>
    [Serializable]
    public sealed class AppInfo
    {
        //自動接続フラグ
        public bool bAutoConnectFlg = false;
        //コンストラクタ
        public AppInfo()
        {
        }
        /// <summary>
        /// Field initializers run on each construction, so this takes the current
        /// DS60MUComm.Communication.i_keepAlive_delay plus 200. For example, a delay of 3000 gives
        /// 3200. It therefore always stays 200 above that delay, in the same unit.
        /// </summary>
        public int ComTimeOut = DS60MUComm.Communication.i_keepAlive_delay + 200;
        /// <summary>
        /// A fixed second timeout that does not follow i_keepAlive_delay.
        /// </summary>
        public int ComTimeOut2 = 5000;

        /// <summary>
        /// Defaults to 20. No range check is made here, so zero or negative values are stored as
        /// given.
        /// </summary>
        public int LogMaxNum = 20;
        /// <summary>
        /// Starts as USB. The port fields below are split per link (USB, RS-232C, RS-422), so each
        /// link keeps its own port name and line settings.
        /// </summary>
        public EmConnect LastConnect = EmConnect.USB;
        /// <summary>
        /// Port names start empty. Nothing in this class checks them against the ports actually
        /// present.
        /// </summary>
        public string sComNoUSB = "";
        public string sComNo232c = "";
        public EmBaudRate BaudRate232c = EmBaudRate.BaudRate9600;
        public EmDataBits DataBits232c = EmDataBits.DataBits7;
        public StopBits StopBits232c = StopBits.One;
        public string sComNo422 = "";
        public EmBaudRate BaudRate422 = EmBaudRate.BaudRate9600;
        public EmDataBits DataBits422 = EmDataBits.DataBits7;
        public StopBits StopBits422 = StopBits.One;
        public Em422Wires Wires422 = Em422Wires.TwoWire;

        /// <summary>
        /// AutoConnect, TR422 and the other enum fields declared without an initializer hold the
        /// enum value 0 after construction, not any of the explicit defaults used beside them.
        /// </summary>
        public EmConnect AutoConnect;
        public Parity Parity232c = Parity.None;
        public Handshake handshake232c = Handshake.None;
        public Parity Parity422 = Parity.None;
        public Handshake handshake422 = Handshake.None;
        public int Station422 = 0;
        public EmTerminationResistance TR422;

        /// <summary>
        /// The IPv4 address starts as a fixed literal while the IPv6 address starts empty. Both
        /// ports start at Port2020.
        /// </summary>
        public string IPv4Address = "192.168.1.20";
        public EmEthernetPort IPv4Port = EmEthernetPort.Port2020;
        public string IPv6Address = "";
        public EmEthernetPort IPv6Port = EmEthernetPort.Port2020;



        /// <summary>
        /// From here, the fields prefixed w form a second set of link settings beside the ones
        /// above, such as wBaudRate232c next to BaudRate232c. Each has its own default, so changing
        /// one set leaves the other untouched.
        /// </summary>
        public EmOpeMode wOpeMode = EmOpeMode.StandardMode;
        public EmBaudRate wBaudRate232c = EmBaudRate.BaudRate9600;
        public EmDataBits wDataBits232c = EmDataBits.DataBits7;
        public StopBits wStopBits232c = StopBits.One;
        public EmBaudRate wBaudRate422 = EmBaudRate.BaudRate9600;
        public EmDataBits wDataBits422 = EmDataBits.DataBits7;
        public StopBits wStopBits422 = StopBits.One;
        public Em422Wires wWires422 = Em422Wires.TwoWire;
        /// <summary>
        /// Address, subnet and gateway are plain strings; no format check is done here.
        /// </summary>
        public string wIPv4Address = "192.168.1.20";
        public string wIPv4Subnet = "255.255.255.0";
        public string wIPv4DefaultGateWay = "192.168.1.1";
        public string wIPv6Address = "";
        public int wIPv6PrefixLength = 64;
        public string wIPv6DefaultGateway = "";


        public int wStationNo = 0;
        public Parity wParity232c = Parity.None;
        public Handshake wHandshake232c = Handshake.None;
        public Parity wParity422 = Parity.None;
        public EmTerminationResistance wTR422;
        /// <summary>
        /// These enable flags all start false, unlike most other bool defaults in this class.
        /// </summary>
        public bool wbIPv4Enable = false;
        public bool wbIPv6Enable = false;
        public bool wbIPv6RAEnable = false;
        public bool wbIPPort2020 = false;
        public bool wbIPPort2021 = false;

        /// <summary>
        /// Antenna 0 and antenna 1 each get a matching block of fields. The two blocks' defaults
        /// differ only in the interface value: EthernetPort0 for antenna 0 and EthernetPort1 for
        /// antenna 1.
        /// </summary>
        public EmAntenna wAnt0;
        public bool wbExtPwAnt0 = false;
        /// <summary>
        /// The antenna line defaults (115200 baud, 8 data bits, even parity, four-wire, terminated)
        /// differ from the host-side defaults above (9600 baud, 7 data bits, no parity, two-wire).
        /// </summary>
        public EmBaudRate wBaudRateAnt0 = EmBaudRate.BaudRate115200;
        public EmDataBits wDataBitsAnt0 = EmDataBits.DataBits8;
        public StopBits wStopBitsAnt0 = StopBits.One;
        public Parity wParityAnt0 = Parity.Even;
        public Em422Wires wWires422Ant0 = Em422Wires.FourWire;
        public EmTerminationResistance wTRAnt0 = EmTerminationResistance.Terminated;
        public int wAnt0Addr = 4;
        public int wAnt0OffAddr = 4;
        public EmAntUHFDirectCommDedicatedIF wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort0;
        public int wStationAnt0 = 0;
        public EmResponseMethod wResMethAnt0;
        public EmAntenna wAnt1;
        public bool wbExtPwAnt1 = false;
        public EmBaudRate wBaudRateAnt1 = EmBaudRate.BaudRate115200;
        public EmDataBits wDataBitsAnt1 = EmDataBits.DataBits8;
        public StopBits wStopBitsAnt1 = StopBits.One;
        public Parity wParityAnt1 = Parity.Even;
        public Em422Wires wWires422Ant1 = Em422Wires.FourWire;
        public EmTerminationResistance wTRAnt1 = EmTerminationResistance.Terminated;
        public int wAnt1Addr = 4;
        public int wAnt1OffAddr = 4;
        public EmAntUHFDirectCommDedicatedIF wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort1;
        public int wStationAnt1 = 0;
        public EmResponseMethod wResMethAnt1;

        /// <summary>
        /// The s-prefixed per-antenna fields repeat the station, response method and line settings
        /// of the w-prefixed antenna blocks with the same defaults. They are a separate copy, so
        /// writing one set does not change the other.
        /// </summary>
        public int sStationAnt0 = 0;
        public EmResponseMethod sResMethAnt0;
        public EmBaudRate sBaudRateAnt0 = EmBaudRate.BaudRate115200;
        public EmDataBits sDataBitsAnt0 = EmDataBits.DataBits8;
        public StopBits sStopBitsAnt0 = StopBits.One;
        public Parity sParityAnt0 = Parity.Even;
        public Em422Wires sWires422Ant0 = Em422Wires.FourWire;
        public EmTerminationResistance sTRAnt0 = EmTerminationResistance.Terminated;


        public int sStationAnt1 = 0;
        public EmResponseMethod sResMethAnt1;
        public EmBaudRate sBaudRateAnt1 = EmBaudRate.BaudRate115200;
        public EmDataBits sDataBitsAnt1 = EmDataBits.DataBits8;
        public StopBits sStopBitsAnt1 = StopBits.One;
        public Parity sParityAnt1 = Parity.Even;
        public Em422Wires sWires422Ant1 = Em422Wires.FourWire;
        public EmTerminationResistance sTRAnt1 = EmTerminationResistance.Terminated;



        public EmAntMode wAnt0Mode;
        public EmAntMode wAnt1Mode;
        public EmComMeth wComMeth;
        public EmResponseMethod wRespMeth;
        public EmCMPTIF wCMPTIF;
        public EmReadSpeedMode wAnt0Speed;
        public EmReadSpeedMode wAnt1Speed;

        /// <summary>
        /// Defaults to 1.
        /// </summary>
        public int wCommandByteTimeout = 1;


        public bool wbTrg0Active = true;
        public bool wbTrg1Active = true;
        public bool wbRunActive = true;
        public bool wbPasswordEnabled = true;
        public bool wbNotifyLogSave = false;
        public bool wbWarningLogSave = false;
        public bool wbErrorLogSave = false;

        /// <summary>
        /// Every kind_ and level_ flag starts true.
        /// </summary>
        public bool kind_power = true;
        public bool kind_selfdiag = true;
        public bool kind_command = true;
        public bool kind_232C = true;
        public bool kind_422 = true;
        public bool kind_ether = true;
        public bool kind_USB = true;
        public bool kind_DS60MU = true;
        public bool level_notice = true;
        public bool level_worning = true;
        public bool level_abnormal = true;


        /// <summary>
        /// These nullable dates start as null, so any reader must handle the no-value case.
        /// date_SPAN starts false.
        /// </summary>
        public DateTime? startDateTime = null;
        public DateTime? endDateTime = null;
        public DateTime? lstartDateTime = null;
        public DateTime? lendDateTime = null;
        public bool date_SPAN = false;
        /// <summary>
        /// リードタイムアウト(REST)
        /// </summary>
        public int rbRSTR = 0;
        public int riPWLength = 0;

        /// <summary>
        /// Update file OK button status
        /// </summary>
        public bool bUpdateFileOK = false;

        /// <summary>
        /// Update exec OK button status
        /// </summary>
        public bool bUpdateExecOK = false;

        /// <summary>
        /// MsgBox Ok button status
        /// </summary>
        public bool bcMsgBoxTextBtn = false;

        /// <summary>
        /// The rb-prefixed fields start as false, empty text, "--" or an enum's zero value. They
        /// are plain public fields, so any code holding the instance may overwrite them.
        /// </summary>
        public bool rbOS = false;
        public EmBAT rbBAT;
        public EmPS rbPS;
        public EmANTCN rbANTCN0;
        public EmANTCN rbANTCN1;
        public EmConnect rNowIF;
        public bool rbPower24 = false;
        public bool rbPowerERR = false;
        public bool rbRunStateOK = false;
        public bool rbI0 = false;
        public bool rbI1 = false;
        public bool rbI2 = false;
        public bool rbI3 = false;
        public bool rbI4 = false;
        public bool rbI5 = false;
        public bool rbI6 = false;
        public bool rbI7 = false;
        public bool rbOA0 = false;
        public bool rbOA1 = false;
        public bool rbOA2 = false;
        public bool rbOA3 = false;
        public bool rbOB0 = false;
        public bool rbOB1 = false;
        public bool rbOB2 = false;
        public bool rbOB3 = false;
        public bool rbOB4 = false;
        public bool rbOB5 = false;
        public bool rbOB6 = false;
        public bool rbOB7 = false;
        public bool rbPWR = false;
        public EmRUN rbRUN;
        public bool rbUSB = false;
        public EmAT0 rbAT0;
        public EmAT1 rbAT1;
        public bool rbSD = false;
        public bool rbRD = false;
        public EmER rbER;
        public string rbErrorInfo = "";
        public EmETHL rbETHL = EmETHL.LinkDown;
        public string rbVER = "";
        public string rbPRMV = "";
        public string rbPRCV = "";
        public string rbMAC = "";
        public string rbSER = "";
        /// <summary>
        /// These strings start as "--" rather than empty, so anything showing them displays a
        /// placeholder before a value is stored.
        /// </summary>
        public string rbNT = "--";
        public string rbUT = "--";
        public string rb232S = "--";
        public string rb232R = "--";
        public string rb422S = "--";
        public string rb422R = "--";
        public string rbET0S = "--";
        public string rbET0R = "--";
        public string rbET1S = "--";
        public string rbET1R = "--";
        public string rbAT0S = "--";
        public string rbAT0R = "--";
        public string rbAT1S = "--";
        public string rbAT1R = "--";
        public string rwName = "";
        public string rwVersion = "";
        public string rwName0 = "";
        public string rwName1 = "";
        /// <summary>
        /// Both dBm-named values default to 10.
        /// </summary>
        public int rwdBm10 = 10;
        public int rwdBm20 = 10;
        /// <summary>
        /// One flag for each suffix from 916 through 9222, all true by default. The same suffixes
        /// appear on the Visibility_STK_ properties of Channel_MHz, but nothing in this class links
        /// the two.
        /// </summary>
        public bool rw916 = true;
        public bool rw918 = true;
        public bool rw919 = true;
        public bool rw920 = true;
        public bool rw9210 = true;
        public bool rw9212 = true;
        public bool rw9214 = true;
        public bool rw9216 = true;
        public bool rw9218 = true;
        public bool rw9220 = true;
        public bool rw9222 = true;
        /// <summary>
        /// Defaults to Cycle.
        /// </summary>
        public EmOM rwOM = EmOM.Cycle;
        public uint rwOV = 5;
        /// <summary>
        /// Defaults to 65535, held in a signed int.
        /// </summary>
        public int rwRC = 65535;
        public int rwOSD = 0;
        public EmTarget rwTarget;
        public EmAction rwAction;
        public int rwMaskBank = 0;
        public bool rwMask = false;
        public EmSEL rwSEL;
        public EmSesFlag rwSesFlag;
        public EmFlagTarget rwFlagTarget;
        public EmQValue rwQValue = EmQValue.Q04;
        public EmQueryAdjust rwQueryAdjust;
        /// <summary>
        /// The loop-time pairs default to 4043 and 3995 for the 10-suffixed fields, and to 32767
        /// for both 20-suffixed fields.
        /// </summary>
        public int rwLoopTime10 = 4043;
        public int rwLoopUpTime10 = 3995;
        public int rwLoopTime20 = 32767;
        public int rwLoopUpTime20 = 32767;
        public int rwOpeStaDelay = 0;

    }
}
