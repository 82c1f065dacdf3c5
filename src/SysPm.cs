/*
 * Sends fixed request frames and key/value read and write commands to a device through
 * DS60MUComm.Communication, and moves settings between the device's replies and the shared ap
 * object. Every request is built as text, encoded in Shift_JIS, recorded with
 * Comm_InternalCommandSet and then sent with Comm_Access_Contoroller under the three-second
 * timeout value. The read methods split the reply with CkResponseKeyAndData, fetch each value
 * through GetDataFromKeyRDC and map it onto an enum or number in ap. Any unrecognised value falls
 * back to a default and is logged. Com_AntBaseWrite builds the reverse mapping from ap and hands
 * the string to WrcWriteAndCkResponse, which validates the reply and then raises the
 * reboot-request status. When bDmyEnable is set, the two read methods and WrcWriteAndCkResponse
 * record the command but return 0 without sending or touching ap.
 */
using DS60MUComm;
using DS60MUComm.REQ_Packet;
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Threading.Tasks;

namespace DS60MUApp
{
    partial class SysPm
    {
        public const string strUSBVendorID = "04DD";  //USBデバイスのベンダーID。USB VID[VID_04DD]
        public const string strUSBProductID = "A020"; //USBデバイスのプロダクトID。USB PID[PID_A020]
        public const string strProtcolVer = "01";    //プロトコルバージョン番号 01

        #region Win32APIs
        /// <summary>
        /// SendMessage, GetWindowLong and SetWindowLong are plain user32 imports. With the GWL_*
        /// and WS_* constants below, a caller can read a window's style bits, set or clear single
        /// flags such as the system menu or the minimize and maximize boxes, and write the result
        /// back.
        /// </summary>
        [DllImport("user32.dll")] private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", SetLastError = true)] private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", SetLastError = true)] private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        /// <summary>
        /// timeBeginPeriod and timeEndPeriod change the system timer resolution, in milliseconds.
        /// Windows expects each timeBeginPeriod call to be matched by a timeEndPeriod call with the
        /// same value, so they must be used in pairs.
        /// </summary>
        [DllImport("winmm.dll", ExactSpelling = true)] public static extern uint timeBeginPeriod(uint uPeriod);
        [DllImport("winmm.dll", ExactSpelling = true)] public static extern uint timeEndPeriod(uint uPeriod);
        //Windowビットマスク
        private const int GWL_EXSTYLE = -20;
        /// <summary>
        /// GWL_STYLE selects the standard window style word, and GWL_EXSTYLE selects the extended
        /// one. The WS_* masks that follow are standard-style bits, so they belong with GWL_STYLE.
        /// </summary>
        private const int GWL_STYLE = -16;
        /// <summary>
        /// The style masks are single bits: OR a mask in to set a flag, or AND with its complement
        /// to clear it. For example, style &amp; ~WS_MAXIMIZEBOX removes only bit 0x10000 and
        /// leaves WS_SYSMENU (0x80000) untouched.
        /// </summary>
        private const int WS_SYSMENU = 0x80000;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const int WS_MAXIMIZEBOX = 0x10000;
        /// <summary>
        /// WM_SETICON is the message number passed to SendMessage to change a window's icon. wParam
        /// picks the small or large icon slot, and lParam carries the icon handle.
        /// </summary>
        private const int WM_SETICON = 0x0080;
        #endregion

        //-------------------------------------------------------------------------
        //  処理名     Comm_Disconnect
        //  処理概要   通信コネクション解放要求
        //  注記       
        //-------------------------------------------------------------------------
        public async static Task<int> Comm_Disconnect()
        {
            // Result code: 0 when the device acknowledged the request, and 1 for a missing, short
            // or non-zero reply.
            int ret = 0;

            // The request is a fixed header followed by the literal CKSU marker and REQ_00.Rem_CR.
            // Nothing in it depends on ap or on any argument.
            string strINFReq = "PCcccc0SDSC";
            strINFReq += "CKSU" + REQ_00.Rem_CR;

            Encoding enc = Encoding.GetEncoding("shift_jis");
            byte[] b = enc.GetBytes(strINFReq);
            // The command is recorded before it is sent. The character count is passed as the
            // length, which equals the byte count only while every character encodes to a single
            // Shift_JIS byte.
            DS60MUComm.Communication.Comm_InternalCommandSet(b, strINFReq.Length); //送信コマンド記録
            // The bytes are decoded back to text and encoded again for the send. The bytes that go
            // out are therefore taken from b as it stands after Comm_InternalCommandSet returns.
            string str = enc.GetString(b);

            // The call awaits the device's reply using the three-second timeout value. The final
            // false is the same flag every send in this file uses.
            byte[] recvbyte = await DS60MUComm.Communication.Comm_Access_Contoroller(enc.GetBytes(str), (int)DataSet.EmTimerInfo.Timeout_3sec, false);//発行
            // Success needs at least 13 bytes, with the character '0' at both index 11 and index
            // 12. For example, a 12-byte reply fails on its length alone, and a 20-byte reply
            // holding '0','1' at those positions fails on its content.
            if (recvbyte == null || recvbyte.Length <= 12 || (recvbyte.Length > 12 && (recvbyte[11] != '0' || recvbyte[12] != '0')))
            {
                ret = 1;
            }
            return ret;
        }

        //-------------------------------------------------------------------------
        //  処理名     Comm_Reset
        //  処理概要   装置再起動要求
        //  注記       
        //-------------------------------------------------------------------------
        public async static Task<int> Comm_Reset()
        {
            // Same result convention as Comm_Disconnect: 0 means acknowledged and 1 means failure.
            int ret = 0;

            // A fixed header followed by CKSU and the carriage return; only the header text
            // differs from the disconnect request.
            string strINFReq = "PCcccc0SRST";
            strINFReq += "CKSU" + REQ_00.Rem_CR;

            Encoding enc = Encoding.GetEncoding("shift_jis");
            byte[] b = enc.GetBytes(strINFReq);
            // Recorded before sending, like the other commands. Unlike Comm_Disconnect, b itself
            // is passed on to the send without a decode and re-encode.
            DS60MUComm.Communication.Comm_InternalCommandSet(b, strINFReq.Length); //送信コマンド記録

            // The call waits up to the three-second timeout value for the device's reply.
            byte[] recvbyte = await DS60MUComm.Communication.Comm_Access_Contoroller(b, (int)DataSet.EmTimerInfo.Timeout_3sec, false);//発行
            // Uses the same acknowledgement rule as Comm_Disconnect: a null reply, 12 bytes or
            // fewer, or anything other than '0' at indexes 11 and 12 returns 1.
            if (recvbyte == null || recvbyte.Length <= 12 || (recvbyte.Length > 12 && (recvbyte[11] != '0' || recvbyte[12] != '0')))
            {
                ret = 1;
            }
            return ret;
        }

        //-------------------------------------------------------------------------
        //  処理名     GetDataFromKeyRDC
        //  処理概要   レスポンスからアンテナ基本情報の読込み用関数nullなら="!01"
        //  注記       
        //-------------------------------------------------------------------------
        private static string GetDataFromKeyRDC(string sKey, string[] strSplit)
        {
            // GetDataFromKey looks up sKey among the split response entries. This wrapper only
            // adds logging and returns the value unchanged.
            string strResult = GetDataFromKey(sKey, strSplit);
            // A "!01" value is logged with its key but still returned. Each caller's mapping then
            // sees it as unmatched and applies its default, or for sta_num, the hex parse fails.
            if (strResult == "!01") { log.WriteLine("ER,Response " + sKey + "=!01 Data Error"); }
            return strResult;
        }




        //-------------------------------------------------------------------------
        //  処理名     WrcWriteAndCkResponse
        //  処理概要   汎用おくるくん
        //  注記       コマンドにCKSU\rまで含んでいること文字列であること。
        //-------------------------------------------------------------------------
        private async static Task<int> WrcWriteAndCkResponse(string strCommand, bool bNeedRebootFlgSet = true)
        {
            // Shift_JIS is used both to encode the outgoing command and to decode the reply,
            // matching the other senders in this file. Nothing is appended to strCommand, so its
            // framing must already be complete.
            Encoding enc = Encoding.GetEncoding("shift_jis");

            // The encoded bytes are both recorded and sent, so the log and the wire carry the same
            // data.
            byte[] b = enc.GetBytes(strCommand);
            // Recording happens before the dummy check. With bDmyEnable set, the command is still
            // recorded, but no send occurs and the reboot status is left unchanged.
            DS60MUComm.Communication.Comm_InternalCommandSet(b, strCommand.Length); //送信コマンド記録
                                                                                   //---------------------------------------------Com--------------------------------------------
            if (bDmyEnable) return 0;       //ダミー送信
                                           //---------------------------------------------Com--------------------------------------------
            byte[] recvbyte = await DS60MUComm.Communication.Comm_Access_Contoroller(b, (int)DataSet.EmTimerInfo.Timeout_3sec, false);//発行
                                                                                                                                       //レスポンスカウンチェック
            string strResp = enc.GetString(recvbyte);
            // repeatNum starts at 1 and the loop body runs once. Every failure check exits with
            // break, which leaves repeatNum at 1. Falling through lets the decrement bring it to
            // 0, and that is how success is signalled to the check below.
            int repeatNum = 1;
            // This is a single-pass block, not a retry: no second send happens whatever the first
            // reply contains.
            for (; repeatNum > 0; repeatNum--)
            {
                //レスポンスチェック送信なし確認
                if (recvbyte.Length == 1 && recvbyte[0] == 0)
                {
                    // A one-byte reply of zero means no usable response was returned, and it
                    // counts as a failure.
                    break;
                }
                //レスポンスチェック
                if (strResp.Length <= 1 || strResp.IndexOf("=!01") >= 0 || strResp.IndexOf("=!02") >= 0 || strResp.IndexOf("=!03") >= 0 || strResp.IndexOf("=!99") >= 0 || strResp.Length < 18)
                {
                    // A reply fails if it is shorter than 18 characters or contains any of the
                    // markers =!01, =!02, =!03 or =!99. For example, a 25-character reply
                    // containing "=!02" breaks here, while a 25-character reply with none of the
                    // markers passes.
                    break;
                }
            }
            // repeatNum is still 1 only when a break occurred, so a failed check returns 1 after
            // logging.
            if (repeatNum == 1) { log.WriteLine("ER, Response"); return 1; }

            // Only a reply that passed every check reaches this point. A caller can pass false to
            // skip the status update; Com_AntBaseWrite passes true explicitly.
            if (bNeedRebootFlgSet)
            {
                // Raises the reboot-request status after the device has accepted the write.
                SetReqDeviceRebootStatus(true);
            }

            return 0;//Normal End

        }


        //-------------------------------------------------------------------------
        //  処理名     Com_AntBaseRead
        //  処理概要   アンテナ基本情報の読込み   
        //  注記       
        //-------------------------------------------------------------------------
        public async static Task<int> Com_AntBaseRead()
        {
            // Builds the request from REQ_00.PrefixRDC followed by twelve comma-separated REQ_03
            // keys. The keys are in the same order Com_AntBaseWrite uses.
            string strInfReq = REQ_00.PrefixRDC;
            strInfReq += REQ_03.RDC_OPEMO + ",";
            strInfReq += REQ_03.RDC_CANT0 + ",";
            strInfReq += REQ_03.RDC_EXTPS0 + ",";
            strInfReq += REQ_03.RDC_AMODE0 + ",";
            strInfReq += REQ_03.RDC_OUIF0 + ",";
            strInfReq += REQ_03.RDC_CANT1 + ",";
            strInfReq += REQ_03.RDC_EXTPS1 + ",";
            strInfReq += REQ_03.RDC_AMODE1 + ",";
            strInfReq += REQ_03.RDC_OUIF1 + ",";
            strInfReq += REQ_03.RDC_STRAT + ",";
            strInfReq += REQ_03.RDC_RSPSEND + ",";
            // The last key has no trailing comma, so CKSU follows it directly.
            strInfReq += REQ_03.RDC_CMPTIF;
            strInfReq += "CKSU" + REQ_00.Rem_CR;

            Encoding enc = Encoding.GetEncoding("shift_jis");
            byte[] b = enc.GetBytes(strInfReq);
            // Recorded before the dummy check. With bDmyEnable set, the method returns 0 without
            // sending, and ap keeps its current values.
            DS60MUComm.Communication.Comm_InternalCommandSet(b, strInfReq.Length);//送信コマンド記録
                                                                                 //---------------------------------------------Com--------------------------------------------
            if (bDmyEnable) return 0;                                           //ダミー送信
                                                                               //---------------------------------------------Com--------------------------------------------

            byte[] recvbyte = await DS60MUComm.Communication.Comm_Access_Contoroller(b, (int)DataSet.EmTimerInfo.Timeout_3sec, false/*false(レスポンスの受信)*/);
            // A one-byte zero reply returns 1 before any ap field changes.
            if (recvbyte.Length == 1 && recvbyte[0] == 0)
            {
                return 1;            //レスポンスドライバエラー（フォーマットエラー）
            }

            // The reply is decoded with the same Shift_JIS encoding used for the request.
            string str = enc.GetString(recvbyte);
            //応答データチェック
            string[] strSplit = CkResponseKeyAndData(str, 12);
            // CkResponseKeyAndData is given 12, the number of keys requested. A null result ends
            // the read with 1, and ap is not updated.
            if (strSplit == null) { return 1; }
            // An "=!01" marker anywhere in the reply is only logged. Parsing continues, and each
            // affected key falls back to its default below.
            if (str.IndexOf("=!01") >= 0) { log.WriteLine("ER,Response =!01 Data Error"); }

            string sKey;    //使用キー文字列
            string rData;   //受信データ文字列
                            //受信データ　データ拡張の為、データ・受信していないデータがnullならばエラーですべて　Null Check
                            //※nullならば="!01"
                            //アンテナ基本情報

            //Key RDC prn 基本動作 operation mode 1
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_OPEMO, strSplit);
            // The operation mode is written only when it differs from the current one. An unknown
            // value resets it to StandardMode and is logged; for example, "!01" gives
            // StandardMode.
            if (rData == RSP_03.RDCval_1_1) { if (ap.wOpeMode != EmOpeMode.StandardMode) ap.wOpeMode = EmOpeMode.StandardMode; }
            else if (rData == RSP_03.RDCval_1_2) { if (ap.wOpeMode != EmOpeMode.CompatibilityMode) ap.wOpeMode = EmOpeMode.CompatibilityMode; }
            else { if (ap.wOpeMode != EmOpeMode.StandardMode) ap.wOpeMode = EmOpeMode.StandardMode; log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }

            //Key RDC prn アンテナ0 connect_ant0
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_CANT0, strSplit);
            // Each field follows the same pattern: compare with the RSP_03 constants in order,
            // assign the matching enum, and otherwise assign a default and log the key and value.
            // The antenna 0 connection defaults to NotConnected.
            if (rData == RSP_03.RDCval_2_1) { ap.wAnt0 = EmAntenna.NotConnected; }
            else if (rData == RSP_03.RDCval_2_2) { ap.wAnt0 = EmAntenna.RFIDAntennaMicroWave; }
            else if (rData == RSP_03.RDCval_2_3) { ap.wAnt0 = EmAntenna.RFIDReaderUHF; }
            else { ap.wAnt0 = EmAntenna.NotConnected; if (rData != RSP_03.RDCval_2_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }

            //Key RDC prn アンテナ0 use_ext_power_supply0
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_EXTPS0, strSplit);
            // For external power, only RDCval_3_1 gives true. Any other value, including "!01",
            // gives false.
            if (rData == RSP_03.RDCval_3_1) { ap.wbExtPwAnt0 = true; }
            else if (rData == RSP_03.RDCval_3_2) { ap.wbExtPwAnt0 = false; }
            else { ap.wbExtPwAnt0 = false; if (rData != RSP_03.RDCval_3_2) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }

            //Key RDC prn アンテナ0 ant_mode0
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_AMODE0, strSplit);
            // Four antenna modes are recognised. An unmatched antenna 0 mode falls back to
            // MicrowaveCommunication.
            if (rData == RSP_03.RDCval_4_1) { ap.wAnt0Mode = EmAntMode.MicrowaveCommunication; }
            else if (rData == RSP_03.RDCval_4_2) { ap.wAnt0Mode = EmAntMode.UHFConversionCommunication; }
            else if (rData == RSP_03.RDCval_4_3) { ap.wAnt0Mode = EmAntMode.UHFDirectCommunication; }
            else if (rData == RSP_03.RDCval_4_4) { ap.wAnt0Mode = EmAntMode.MicrowaveUHFCombinedCommunication; }
            else { ap.wAnt0Mode = EmAntMode.MicrowaveCommunication; if (rData != RSP_03.RDCval_4_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//EmAntMode.MicrowaveCommunication

            //Key RDC prn アンテナ0 occupy_uhf_if0
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_OUIF0, strSplit);
            // An unmatched antenna 0 UHF interface falls back to EthernetPort0. That is the same
            // code Com_AntBaseWrite sends for an interface value outside its switch.
            if (rData == RSP_03.RDCval_5_1) { ap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS232C; }
            else if (rData == RSP_03.RDCval_5_2) { ap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS422; }
            else if (rData == RSP_03.RDCval_5_3) { ap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort0; }
            else if (rData == RSP_03.RDCval_5_4) { ap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort1; }
            else { ap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort0; if (rData != RSP_03.RDCval_5_3) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }

            //Key RDC prn アンテナ1 connect_ant1
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_CANT1, strSplit);
            // Antenna 1 uses the same RDCval_2_* table as antenna 0; an unmatched value gives
            // NotConnected.
            if (rData == RSP_03.RDCval_2_1) { ap.wAnt1 = EmAntenna.NotConnected; }
            else if (rData == RSP_03.RDCval_2_2) { ap.wAnt1 = EmAntenna.RFIDAntennaMicroWave; }
            else if (rData == RSP_03.RDCval_2_3) { ap.wAnt1 = EmAntenna.RFIDReaderUHF; }
            else { ap.wAnt1 = EmAntenna.NotConnected; if (rData != RSP_03.RDCval_2_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }

            //Key RDC prn アンテナ1 use_ext_power_supply1
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_EXTPS1, strSplit);
            // Same rule as antenna 0: only RDCval_3_1 sets external power to true.
            if (rData == RSP_03.RDCval_3_1) { ap.wbExtPwAnt1 = true; }
            else if (rData == RSP_03.RDCval_3_2) { ap.wbExtPwAnt1 = false; }
            else { ap.wbExtPwAnt1 = false; if (rData != RSP_03.RDCval_3_2) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }

            //Key RDC prn アンテナ1 ant_mode1
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_AMODE1, strSplit);
            // An unmatched antenna 1 mode falls back to MicrowaveCommunication.
            if (rData == RSP_03.RDCval_4_1) { ap.wAnt1Mode = EmAntMode.MicrowaveCommunication; }
            else if (rData == RSP_03.RDCval_4_2) { ap.wAnt1Mode = EmAntMode.UHFConversionCommunication; }
            else if (rData == RSP_03.RDCval_4_3) { ap.wAnt1Mode = EmAntMode.UHFDirectCommunication; }
            else if (rData == RSP_03.RDCval_4_4) { ap.wAnt1Mode = EmAntMode.MicrowaveUHFCombinedCommunication; }
            else { ap.wAnt1Mode = EmAntMode.MicrowaveCommunication; if (rData != RSP_03.RDCval_4_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); } //EmAntMode.MicrowaveCommunication


            //Key RDC prn アンテナ1 occupy_uhf_if1
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_OUIF1, strSplit);
            // An unmatched antenna 1 UHF interface falls back to EthernetPort1, whereas antenna 0
            // falls back to EthernetPort0.
            if (rData == RSP_03.RDCval_5_1) { ap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS232C; }
            else if (rData == RSP_03.RDCval_5_2) { ap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS422; }
            else if (rData == RSP_03.RDCval_5_3) { ap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort0; }
            else if (rData == RSP_03.RDCval_5_4) { ap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort1; }
            else { ap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort1; if (rData != RSP_03.RDCval_5_4) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//EmAntUHFDirectCommDedicatedIF.EthernetPort1

            //Key RDC prn コマンド実行方式 comm_start
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_STRAT, strSplit);
            // Four command execution methods are mapped; an unmatched value gives
            // OnDemandExecutionMethod.
            if (rData == RSP_03.RDCval_6_1) { ap.wComMeth = EmComMeth.OnDemandExecutionMethod; }
            else if (rData == RSP_03.RDCval_6_2) { ap.wComMeth = EmComMeth.CommandResidence; }
            else if (rData == RSP_03.RDCval_6_3) { ap.wComMeth = EmComMeth.CommandRegistration; }
            else if (rData == RSP_03.RDCval_6_4) { ap.wComMeth = EmComMeth.AntennaScan; }
            else { ap.wComMeth = EmComMeth.OnDemandExecutionMethod; if (rData != RSP_03.RDCval_6_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); } //EmComMeth.OnDemandExecutionMethod

            //Key RDC prn レスポンス送信方式 resp_send
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_RSPSEND, strSplit);
            // Two response methods are mapped; an unmatched value gives AutoResponseMethod.
            if (rData == RSP_03.RDCval_7_1) { ap.wRespMeth = EmResponseMethod.AutoResponseMethod; }
            else if (rData == RSP_03.RDCval_7_2) { ap.wRespMeth = EmResponseMethod.ResponseRequestMethod; }
            else { ap.wRespMeth = EmResponseMethod.AutoResponseMethod; if (rData != RSP_03.RDCval_7_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//EmResponseMethod.AutoResponseMethod

            //Key RDC prn コンパチモードインタフェース compati_if
            rData = GetDataFromKeyRDC(sKey = RSP_03.RDC_CMPTIF, strSplit);
            // The compatibility interface maps to RS232C or RS422; an unmatched value gives
            // RS232C.
            if (rData == RSP_03.RDCval_8_1) { ap.wCMPTIF = EmCMPTIF.RS232C; }
            else if (rData == RSP_03.RDCval_8_2) { ap.wCMPTIF = EmCMPTIF.RS422; }
            else { ap.wCMPTIF = EmCMPTIF.RS232C; if (rData != RSP_03.RDCval_8_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//EmCMPTIF.RS232C
            // Returns 0 even when some keys fell back to defaults. Those cases appear only in the
            // log.
            return 0;//Normal End
        }

        //-------------------------------------------------------------------------
        //  処理名     Com_AntBaseWrite
        //  処理概要   アンテナ基本情報の書込み 
        //  注記       
        //-------------------------------------------------------------------------
        public async static Task<int> Com_AntBaseWrite()
        {
            // Builds key=value pairs in the same key order as Com_AntBaseRead: the prefix, then
            // WRC_OPEMO=value, through to WRC_CMPTIF=value. Every pair except the last is followed
            // by a comma.
            string strCommand = REQ_00.PrefixWRC;

            //Key WRC prn 基本動作 operation mode 1
            strCommand += REQ_03.WRC_OPEMO + "=";
            // Any operation mode other than CompatibilityMode is sent as WRCval_1_1.
            if (ap.wOpeMode != EmOpeMode.CompatibilityMode) { strCommand += REQ_03.WRCval_1_1 + ","; }
            else { strCommand += REQ_03.WRCval_1_2 + ","; }


            //Key WRC prn アンテナ0 connect_ant0
            strCommand += REQ_03.WRC_CANT0 + "=";
            // An antenna value outside the three known ones is sent as WRCval_2_1, the same code
            // as NotConnected.
            if (ap.wAnt0 == EmAntenna.NotConnected) { strCommand += REQ_03.WRCval_2_1 + ","; }
            else if (ap.wAnt0 == EmAntenna.RFIDAntennaMicroWave) { strCommand += REQ_03.WRCval_2_2 + ","; }
            else if (ap.wAnt0 == EmAntenna.RFIDReaderUHF) { strCommand += REQ_03.WRCval_2_3 + ","; }
            else { strCommand += REQ_03.WRCval_2_1 + ","; }

            //Key WRC prn アンテナ0 use_ext_power_supply0
            strCommand += REQ_03.WRC_EXTPS0 + "=";
            // true sends WRCval_3_1 and false sends WRCval_3_2, the reverse of the read mapping.
            if (ap.wbExtPwAnt0 == true) { strCommand += REQ_03.WRCval_3_1 + ","; }
            else { strCommand += REQ_03.WRCval_3_2 + ","; }

            //Key WRC prn アンテナ0 ant_mode0
            strCommand += REQ_03.WRC_AMODE0 + "=";
            // An antenna 0 mode outside the four known ones is sent as WRCval_4_1, the
            // MicrowaveCommunication code.
            if (ap.wAnt0Mode == EmAntMode.MicrowaveCommunication) { strCommand += REQ_03.WRCval_4_1 + ","; }
            else if (ap.wAnt0Mode == EmAntMode.UHFConversionCommunication) { strCommand += REQ_03.WRCval_4_2 + ","; }
            else if (ap.wAnt0Mode == EmAntMode.UHFDirectCommunication) { strCommand += REQ_03.WRCval_4_3 + ","; }
            else if (ap.wAnt0Mode == EmAntMode.MicrowaveUHFCombinedCommunication) { strCommand += REQ_03.WRCval_4_4 + ","; }
            else { strCommand += REQ_03.WRCval_4_1 + ","; }

            //Key WRC prn アンテナ0 occupy_uhf_if0
            strCommand += REQ_03.WRC_OUIF0 + "=";
            // The switch covers the four interfaces. Its default case sends WRCval_5_3, the
            // EthernetPort0 code.
            switch (ap.wAnt0UHFDCommDIF)
            {
                case EmAntUHFDirectCommDedicatedIF.RS232C: strCommand += REQ_03.WRCval_5_1 + ","; break;
                case EmAntUHFDirectCommDedicatedIF.RS422: strCommand += REQ_03.WRCval_5_2 + ","; break;
                case EmAntUHFDirectCommDedicatedIF.EthernetPort0: strCommand += REQ_03.WRCval_5_3 + ","; break;
                case EmAntUHFDirectCommDedicatedIF.EthernetPort1: strCommand += REQ_03.WRCval_5_4 + ","; break;
                default: strCommand += REQ_03.WRCval_5_3 + ","; break;
            }

            //Key WRC prn アンテナ1 connect_ant1
            strCommand += REQ_03.WRC_CANT1 + "=";
            // The antenna 1 connection uses the same mapping and fallback as antenna 0.
            if (ap.wAnt1 == EmAntenna.NotConnected) { strCommand += REQ_03.WRCval_2_1 + ","; }
            else if (ap.wAnt1 == EmAntenna.RFIDAntennaMicroWave) { strCommand += REQ_03.WRCval_2_2 + ","; }
            else if (ap.wAnt1 == EmAntenna.RFIDReaderUHF) { strCommand += REQ_03.WRCval_2_3 + ","; }
            else { strCommand += REQ_03.WRCval_2_1 + ","; }

            //Key WRC prn アンテナ1 use_ext_power_supply1
            strCommand += REQ_03.WRC_EXTPS1 + "=";
            // The antenna 1 external power flag is written with the same two codes as antenna 0.
            if (ap.wbExtPwAnt1 == true) { strCommand += REQ_03.WRCval_3_1 + ","; }
            else { strCommand += REQ_03.WRCval_3_2 + ","; }

            //Key WRC prn アンテナ1 ant_mode1
            strCommand += REQ_03.WRC_AMODE1 + "=";
            // An antenna 1 mode outside the four known ones is sent as WRCval_4_1.
            if (ap.wAnt1Mode == EmAntMode.MicrowaveCommunication) { strCommand += REQ_03.WRCval_4_1 + ","; }
            else if (ap.wAnt1Mode == EmAntMode.UHFConversionCommunication) { strCommand += REQ_03.WRCval_4_2 + ","; }
            else if (ap.wAnt1Mode == EmAntMode.UHFDirectCommunication) { strCommand += REQ_03.WRCval_4_3 + ","; }
            else if (ap.wAnt1Mode == EmAntMode.MicrowaveUHFCombinedCommunication) { strCommand += REQ_03.WRCval_4_4 + ","; }
            else { strCommand += REQ_03.WRCval_4_1 + ","; }

            //Key WRC prn アンテナ1 occupy_uhf_if1
            strCommand += REQ_03.WRC_OUIF1 + "=";
            // Same switch as for antenna 0, including the WRCval_5_3 default.
            switch (ap.wAnt1UHFDCommDIF)
            {
                case EmAntUHFDirectCommDedicatedIF.RS232C: strCommand += REQ_03.WRCval_5_1 + ","; break;
                case EmAntUHFDirectCommDedicatedIF.RS422: strCommand += REQ_03.WRCval_5_2 + ","; break;
                case EmAntUHFDirectCommDedicatedIF.EthernetPort0: strCommand += REQ_03.WRCval_5_3 + ","; break;
                case EmAntUHFDirectCommDedicatedIF.EthernetPort1: strCommand += REQ_03.WRCval_5_4 + ","; break;
                default: strCommand += REQ_03.WRCval_5_3 + ","; break;
            }

            //Key WRC prn コマンド実行方式 comm_start
            strCommand += REQ_03.WRC_STRAT + "=";
            // A command execution method outside the four known ones is sent as WRCval_6_1.
            if (ap.wComMeth == EmComMeth.OnDemandExecutionMethod) { strCommand += REQ_03.WRCval_6_1 + ","; }
            else if (ap.wComMeth == EmComMeth.CommandResidence) { strCommand += REQ_03.WRCval_6_2 + ","; }
            else if (ap.wComMeth == EmComMeth.CommandRegistration) { strCommand += REQ_03.WRCval_6_3 + ","; }
            else if (ap.wComMeth == EmComMeth.AntennaScan) { strCommand += REQ_03.WRCval_6_4 + ","; }
            else { strCommand += REQ_03.WRCval_6_1 + ","; }

            //Key WRC prn レスポンス送信方式 resp_send
            strCommand += REQ_03.WRC_RSPSEND + "=";
            // A response method outside the two known ones is sent as WRCval_7_1.
            if (ap.wRespMeth == EmResponseMethod.AutoResponseMethod) { strCommand += REQ_03.WRCval_7_1 + ","; }
            else if (ap.wRespMeth == EmResponseMethod.ResponseRequestMethod) { strCommand += REQ_03.WRCval_7_2 + ","; }
            else { strCommand += REQ_03.WRCval_7_1 + ","; }

            //Key WRC prn コンパチモードインタフェース compati_if
            strCommand += REQ_03.WRC_CMPTIF + "=";
            // The last pair has no trailing comma, so CKSU follows the value directly.
            if (ap.wCMPTIF == EmCMPTIF.RS232C) { strCommand += REQ_03.WRCval_8_1; }
            else if (ap.wCMPTIF == EmCMPTIF.RS422) { strCommand += REQ_03.WRCval_8_2; }
            else { strCommand += REQ_03.WRCval_8_1; }

            // Completes the framing that WrcWriteAndCkResponse requires, since that method appends
            // nothing.
            strCommand += "CKSU" + REQ_00.Rem_CR;
            // Returns WrcWriteAndCkResponse's result: 0 for an accepted reply or in dummy mode,
            // and 1 otherwise. Passing true asks for the reboot-status update on success.
            return await WrcWriteAndCkResponse(strCommand, true);
        }


        //-------------------------------------------------------------------------
        //  処理名     Com_AntUHFRead
        //  処理概要   アンテナUHF情報の読込み   
        //  注記       
        //-------------------------------------------------------------------------
        public async static Task<int> Com_AntUHFRead()
        {
            // Requests sixteen keys, eight for each UHF port: data_len, parity, stop_bit, sta_num,
            // baudrate, line_mode, terminator and resp_send, first for config0 and then for
            // config1. The key names are literal strings, and the same literals are reused when
            // reading the reply, so renaming a key means changing both places.
            string strInfReq = REQ_00.PrefixRDC;
            //Key RDC prn アンテナ設定0 通信設定
            strInfReq += "uhf_com_config0.data_len,";
            strInfReq += "uhf_com_config0.parity,";
            strInfReq += "uhf_com_config0.stop_bit,";
            strInfReq += "uhf_com_config0.sta_num,";
            strInfReq += "uhf_com_config0.baudrate,";
            strInfReq += "uhf_com_config0.line_mode,";
            strInfReq += "uhf_com_config0.terminator,";
            strInfReq += "uhf_com_config0.resp_send,";
            //Key RDC prn アンテナ設定1 通信設定
            strInfReq += "uhf_com_config1.data_len,";
            strInfReq += "uhf_com_config1.parity,";
            strInfReq += "uhf_com_config1.stop_bit,";
            strInfReq += "uhf_com_config1.sta_num,";
            strInfReq += "uhf_com_config1.baudrate,";
            strInfReq += "uhf_com_config1.line_mode,";
            strInfReq += "uhf_com_config1.terminator,";
            // The final key has no trailing comma before CKSU.
            strInfReq += "uhf_com_config1.resp_send";
            strInfReq += "CKSU" + REQ_00.Rem_CR;

            Encoding enc = Encoding.GetEncoding("shift_jis");
            byte[] b = enc.GetBytes(strInfReq);
            // Recorded before the dummy check. With bDmyEnable set, nothing is sent and ap keeps
            // its values.
            DS60MUComm.Communication.Comm_InternalCommandSet(b, strInfReq.Length);//送信コマンド記録
                                                                                 //---------------------------------------------Com--------------------------------------------
            if (bDmyEnable) return 0;                                           //ダミー送信
                                                                               //---------------------------------------------Com--------------------------------------------
            byte[] recvbyte = await DS60MUComm.Communication.Comm_Access_Contoroller(b, (int)DataSet.EmTimerInfo.Timeout_3sec, false/*false(レスポンスの受信)*/);
            // A one-byte zero reply returns 1 before any field changes.
            if (recvbyte.Length == 1 && recvbyte[0] == 0)
            {
                return 1;            //レスポンスドライバエラー（フォーマットエラー）
            }

            // The reply is decoded with the same Shift_JIS encoding used for the request.
            string str = enc.GetString(recvbyte);
            //応答データチェック
            string[] strSplit = CkResponseKeyAndData(str, 16);
            // CkResponseKeyAndData is passed 16, matching the number of keys. A null result ends
            // the read with 1.
            if (strSplit == null) { return 1; }
            // An "=!01" marker is only logged here; the keys it affects get their defaults below.
            if (str.IndexOf("=!01") >= 0) { log.WriteLine("ER,Response =!01 Data Error"); }

            string sKey;    //使用キー文字列
            string rData;   //受信データ文字列
                            //受信データ　データ拡張の為、データ・受信していないデータがnullならばエラーですべて　Null Check
                            //※nullならば="!01"
                            //Key RDC prn 使用データbit uhf_com_config0.data_len データbit
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config0.data_len", strSplit);
            // An unmatched data length gives DataBits7.
            if (rData == RSP_08.RDCval_1_1) { ap.wDataBitsAnt0 = EmDataBits.DataBits7; }
            else if (rData == RSP_08.RDCval_1_2) { ap.wDataBitsAnt0 = EmDataBits.DataBits8; }
            else { ap.wDataBitsAnt0 = EmDataBits.DataBits7; if (rData != RSP_08.RDCval_1_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//EmDataBits.DataBits7

            //Key RDC prn パリティ uhf_com_config0.parity
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config0.parity", strSplit);
            // Parity maps onto System.IO.Ports.Parity, so the value can be used directly for a
            // serial port. An unmatched value gives Parity.None.
            if (rData == RSP_08.RDCval_2_1) { ap.wParityAnt0 = Parity.None; }
            else if (rData == RSP_08.RDCval_2_2) { ap.wParityAnt0 = Parity.Odd;  }
            else if (rData == RSP_08.RDCval_2_3) { ap.wParityAnt0 = Parity.Even; }
            else { ap.wParityAnt0 = Parity.None; if (rData != RSP_08.RDCval_2_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//アンテナ0のパリティビット Null:Parity.None

            //Key RDC prn ストップビット uhf_com_config0.stop_bit
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config0.stop_bit", strSplit);
            // Stop bits map onto System.IO.Ports.StopBits; an unmatched value gives StopBits.One.
            if (rData == RSP_08.RDCval_3_1) { ap.wStopBitsAnt0 = StopBits.One; }
            else if (rData == RSP_08.RDCval_3_2) { ap.wStopBitsAnt0 = StopBits.Two; }
            else { ap.wStopBitsAnt0 = StopBits.One; if (rData != RSP_08.RDCval_3_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//アンテナ0のストップビット Null:StopBits.One

            //Key RDC prn 局番 uhf_com_config0.sta_num 
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config0.sta_num", strSplit);
            // The station number is parsed as hexadecimal text. For example, "1F" gives 31 and
            // "0A" gives 10.
            try
            {
                ap.wStationAnt0 = Convert.ToInt32(rData, 16); //文字列を16進数として解釈して数値に変換
            }
            catch (Exception)
            {
                // A value that is not valid hex, such as "!01", throws and is only logged.
                // wStationAnt0 then keeps its previous value rather than taking a default.
                log.WriteLine("ER,Convert.ToInt32 uhf_com_config0.sta_num " + rData);
            }

            //Key RDC prn UHF通信ポート(0) BPS  uhf_com_config0.baudrate
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config0.baudrate", strSplit);
            // Eight baud rate codes map to the rates from 9600 up to 921600. An unmatched value
            // gives 115200.
            if (rData == RSP_08.RDCval_5_1) { ap.wBaudRateAnt0 = EmBaudRate.BaudRate9600; }
            else if (rData == RSP_08.RDCval_5_2) { ap.wBaudRateAnt0 = EmBaudRate.BaudRate19200; }
            else if (rData == RSP_08.RDCval_5_3) { ap.wBaudRateAnt0 = EmBaudRate.BaudRate38400; }
            else if (rData == RSP_08.RDCval_5_4) { ap.wBaudRateAnt0 = EmBaudRate.BaudRate57600; }
            else if (rData == RSP_08.RDCval_5_5) { ap.wBaudRateAnt0 = EmBaudRate.BaudRate115200; }
            else if (rData == RSP_08.RDCval_5_6) { ap.wBaudRateAnt0 = EmBaudRate.BaudRate230400; }
            else if (rData == RSP_08.RDCval_5_7) { ap.wBaudRateAnt0 = EmBaudRate.BaudRate460800; }
            else if (rData == RSP_08.RDCval_5_8) { ap.wBaudRateAnt0 = EmBaudRate.BaudRate921600; }
            else { ap.wBaudRateAnt0 = EmBaudRate.BaudRate115200; if (rData != RSP_08.RDCval_5_5) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); } //EmBaudRate.BaudRate115200


            //Key RDC prn 4線/2線選択 422にも利用するがUHFアンテナ通信では0なら2線、1ならば4線の設定。 uhf_com_config0.line_mode
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config0.line_mode", strSplit);
            // An unmatched line mode gives TwoWire.
            if (rData == RSP_08.RDCval_6_1) { ap.wWires422Ant0 = Em422Wires.TwoWire; }
            else if (rData == RSP_08.RDCval_6_2) { ap.wWires422Ant0 = Em422Wires.FourWire;  }
            else { ap.wWires422Ant0 = Em422Wires.TwoWire; if (rData != RSP_08.RDCval_6_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//Em422Wires.TwoWire

            //Key RDC prn 終端抵抗 uhf_com_config0.terminator
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config0.terminator", strSplit);
            // An unmatched terminator setting gives Terminated.
            if (rData == RSP_08.RDCval_7_1) { ap.wTRAnt0 = EmTerminationResistance.Terminated; }
            else if (rData == RSP_08.RDCval_7_2) { ap.wTRAnt0 = EmTerminationResistance.NotTerminated;  }
            else { ap.wTRAnt0 = EmTerminationResistance.Terminated; if (rData != RSP_08.RDCval_7_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//EmTerminationResistance.Terminated

            //Key RDC prn レスポンス送信方式 uhf_com_config0.resp_send
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config0.resp_send", strSplit);
            // An unmatched response method gives AutoResponseMethod.
            if (rData == RSP_08.RDCval_8_1) { ap.wResMethAnt0 = EmResponseMethod.AutoResponseMethod; }
            else if (rData == RSP_08.RDCval_8_2) { ap.wResMethAnt0 = EmResponseMethod.ResponseRequestMethod; }
            else { ap.wResMethAnt0 = EmResponseMethod.AutoResponseMethod; if (rData != RSP_08.RDCval_8_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//EmResponseMethod.AutoResponseMethod



            //Key RDC prn 使用データbit uhf_com_config1.data_len データbit
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config1.data_len", strSplit);
            // Port 1 repeats the port 0 mappings, using the same RSP_08 tables and defaults but
            // writing the *Ant1 fields.
            if (rData == RSP_08.RDCval_1_1) { ap.wDataBitsAnt1 = EmDataBits.DataBits7; }
            else if (rData == RSP_08.RDCval_1_2) { ap.wDataBitsAnt1 = EmDataBits.DataBits8; }
            else { ap.wDataBitsAnt1 = EmDataBits.DataBits7; if (rData != RSP_08.RDCval_1_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//アンテナ1のデータビット Null:EmDataBits.DataBits7

            //Key RDC prn パリティ uhf_com_config1.parity
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config1.parity", strSplit);
            // Parity for port 1; an unmatched value gives Parity.None.
            if (rData == RSP_08.RDCval_2_1) { ap.wParityAnt1 = Parity.None; }
            else if (rData == RSP_08.RDCval_2_2) { ap.wParityAnt1 = Parity.Odd;  }
            else if (rData == RSP_08.RDCval_2_3) { ap.wParityAnt1 = Parity.Even; }
            else { ap.wParityAnt1 = Parity.None; if (rData != RSP_08.RDCval_2_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//アンテナ1のパリティビット Null:Parity.None

            //Key RDC prn ストップビット uhf_com_config1.stop_bit
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config1.stop_bit", strSplit);
            // Stop bits for port 1; an unmatched value gives StopBits.One.
            if (rData == RSP_08.RDCval_3_1) { ap.wStopBitsAnt1 = StopBits.One; }
            else if (rData == RSP_08.RDCval_3_2) { ap.wStopBitsAnt1 = StopBits.Two; }
            else { ap.wStopBitsAnt1 = StopBits.One; if (rData != RSP_08.RDCval_3_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//アンテナ1のストップビット Null:StopBits.One

            //Key RDC prn 局番 uhf_com_config1.sta_num 
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config1.sta_num", strSplit);
            // Same hex parse as for port 0; for example, "FF" gives 255.
            try
            {
                ap.wStationAnt1 = Convert.ToInt32(rData, 16); //文字列を16進数として解釈して数値に変換
            }
            catch (Exception)
            {
                // On a parse failure, wStationAnt1 keeps its previous value.
                log.WriteLine("ER,Convert.ToInt32 uhf_com_config1.sta_num " + rData);
            }

            //Key RDC prn UHF通信ポート(1) BPS  uhf_com_config1.baudrate
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config1.baudrate", strSplit);
            // Baud rate for port 1; an unmatched value gives 115200.
            if (rData == RSP_08.RDCval_5_1) { ap.wBaudRateAnt1 = EmBaudRate.BaudRate9600; }
            else if (rData == RSP_08.RDCval_5_2) { ap.wBaudRateAnt1 = EmBaudRate.BaudRate19200; }
            else if (rData == RSP_08.RDCval_5_3) { ap.wBaudRateAnt1 = EmBaudRate.BaudRate38400; }
            else if (rData == RSP_08.RDCval_5_4) { ap.wBaudRateAnt1 = EmBaudRate.BaudRate57600; }
            else if (rData == RSP_08.RDCval_5_5) { ap.wBaudRateAnt1 = EmBaudRate.BaudRate115200; }
            else if (rData == RSP_08.RDCval_5_6) { ap.wBaudRateAnt1 = EmBaudRate.BaudRate230400; }
            else if (rData == RSP_08.RDCval_5_7) { ap.wBaudRateAnt1 = EmBaudRate.BaudRate460800; }
            else if (rData == RSP_08.RDCval_5_8) { ap.wBaudRateAnt1 = EmBaudRate.BaudRate921600; }
            else { ap.wBaudRateAnt1 = EmBaudRate.BaudRate115200; if (rData != RSP_08.RDCval_5_5) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); } //EmBaudRate.BaudRate115200


            //Key RDC prn 4線/2線選択 422にも利用するがUHFアンテナ通信では0なら2線、1ならば4線の設定。 uhf_com_config1.line_mode
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config1.line_mode", strSplit);
            // An unmatched port 1 line mode gives TwoWire.
            if (rData == RSP_08.RDCval_6_1) { ap.wWires422Ant1 = Em422Wires.TwoWire; }
            else if (rData == RSP_08.RDCval_6_2) { ap.wWires422Ant1 = Em422Wires.FourWire;  }
            else { ap.wWires422Ant1 = Em422Wires.TwoWire; if (rData != RSP_08.RDCval_6_1) log.WriteLine("ER, Data " + rData + " Error Set Default"); }//Em422Wires.TwoWire

            //Key RDC prn 終端抵抗 uhf_com_config1.terminator
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config1.terminator", strSplit);
            // An unmatched port 1 terminator setting gives Terminated.
            if (rData == RSP_08.RDCval_7_1) { ap.wTRAnt1 = EmTerminationResistance.Terminated; }
            else if (rData == RSP_08.RDCval_7_2) { ap.wTRAnt1 = EmTerminationResistance.NotTerminated;  }
            else { ap.wTRAnt1 = EmTerminationResistance.Terminated; if (rData != RSP_08.RDCval_7_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//EmTerminationResistance.Terminated

            //Key RDC prn レスポンス送信方式 uhf_com_config1.resp_send
            rData = GetDataFromKeyRDC(sKey = "uhf_com_config1.resp_send", strSplit);
            // An unmatched port 1 response method gives AutoResponseMethod.
            if (rData == RSP_08.RDCval_8_1) { ap.wResMethAnt1 = EmResponseMethod.AutoResponseMethod; }
            else if (rData == RSP_08.RDCval_8_2) { ap.wResMethAnt1 = EmResponseMethod.ResponseRequestMethod; }
            else { ap.wResMethAnt1 = EmResponseMethod.AutoResponseMethod; if (rData != RSP_08.RDCval_8_1) log.WriteLine("ER, Data " + rData + " Error Set Default for " + sKey); }//EmResponseMethod.AutoResponseMethod
            // Returns 0 whenever the reply was split successfully, even if some fields fell back
            // to defaults or a station number failed to parse.
            return 0;//Normal End
        }

    }
}
