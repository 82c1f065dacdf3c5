/*
 * Searches for the serial link setting at which a reader answers on one antenna port, and stores
 * that setting in SysPm.rap. Window_Loaded pauses reader control and walks the combinations of
 * data bits, parity, wiring and the first six baud rates. For each combination it sends a
 * configuration through ChangeSettingsForSearch and then polls stations 0 to F with CheckName. A
 * hit, the OK button, Cancel or closing stops every loop, and the loop variables keep the last
 * combination tried. After a hit, RDWT_GetStopBits reads the stop bits, the settings are saved per
 * antenna, and bSchResult is set before control resumes and the window closes.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using DS60MUComm;
using static DS60MUApp.SysPm;

namespace DS60MUApp
{
    /// <summary>
    /// WindowsCommunicationSettingSearch.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowsCommunicationSettingSearch : Window
    {
        //　アンテナ（0:0番,1:1番）
        public int AntennaPort = 0;
        // 通信中止フラグ
        private bool bCancelScan = false;
        // 見つかったかどうか？
        private bool bFound = false;

        //　通信速度リスト
        private string[] sbps = new string[]
            {"115200", "57600", "230400", "38400", "19200", "9600", "460800", "921600"};

        public WindowsCommunicationSettingSearch()
        {
            InitializeComponent();
        }

        // ダイアログ[OK]ボタン押下
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting bFound stops the scan in Window_Loaded after its current CheckName call. The
            // combination then held in the loop variables is treated as found and saved.
            bFound = true;
        }

        // ダイアログ[キャンセル]ボタン押下
        private void BTN_Cancel_Click(object sender, RoutedEventArgs e)
        {
            //通信中止
            bCancelScan = true;
        }

        /// <summary>
        /// Sends a read frame to station iStn through the controller on antennaPort. It returns the
        /// first four characters of the 16-character field read back, or an empty string when there
        /// is no usable answer. Along the way it stores the eight-character model code in SysPm.rap
        /// and sets Global_SelectedModelName for the two codes it knows. iBps is an index into sbps
        /// and selects the wait value.
        /// </summary>
        private static async Task<string> CheckName(int antennaPort, int iStn, int iBps)
        {
            Encoding enc = Encoding.GetEncoding("shift_jis");
            var str_RetData = "";
            var ch_Buff = "";
            var tmNameHeader = "";

            // The wait value is chosen per sbps index, and slower rates get larger values; for
            // example, index 5 (9600) gives 32. Any index outside 0 to 5 keeps the default 3.
            var tmOutTarget = 3; //3s
            switch (iBps)
            {
                case 0: tmOutTarget = 4; break; //115200
                case 1: tmOutTarget = 6; break; //57600
                case 2: tmOutTarget = 3; break; //230400
                case 3: tmOutTarget = 9; break; //38400
                case 4: tmOutTarget = 17; break;//19200
                case 5: tmOutTarget = 32; break;//9600
            }

            try
            {
                // The outer controller command is the port digit followed by the wait as four hex
                // digits; for example, port 0 with iBps 3 gives "PCcccc0SCRW00009".
                var cmd = "PCcccc0SCRW" + antennaPort + tmOutTarget.ToString("X4");
                // The inner frame addresses the station with one hex digit, so station 10 becomes
                // "A". CalculateSumCheck receives this frame with start 3 and the frame length,
                // and its result is appended before the CR.
                var addr = "::" + iStn.ToString("X") + "0?D0*000000008H";
                var checkSum = Communication.CalculateSumCheck(addr, 3, addr.Length);
                addr = addr + checkSum + "\r";
                // The inner frame's length, with checksum and CR included, is inserted as four hex
                // digits ahead of the frame, and the CKSU trailer closes the command.
                var len = addr.Length;
                var altLenHex = len.ToString("X4");
                cmd += altLenHex;
                cmd += addr;
                cmd += "CKSU" + "\r";
                Byte[] SendData = enc.GetBytes(cmd);
                // The bytes go to Comm_InternalCommandSet and then to Comm_Access_Contoroller,
                // whose reply is decoded as Shift_JIS.
                Communication.Comm_InternalCommandSet(SendData, cmd.Length);
                var RcvData = await Communication.Comm_Access_Contoroller(SendData, 10020, false); //最大約10秒待つ仕様
                var enc2 = Encoding.GetEncoding("shift_jis");
                ch_Buff = enc2.GetString(RcvData);
                
                // A reply shorter than 22 characters (the 17-character head plus the 5-character
                // tail cut below) counts as no reader.
                if (ch_Buff.Length < 22)
                {
                    return "";
                }
                else if (ch_Buff == "PC00130RCRW0000000352\r")
                {
                    //通信相手不一致エラーの時
                    return "";
                }
                else
                {
                    //取得したデータのうち0x1Fを除く部分
                    var s_Temp = "";
                    // Drops the first 17 and last 5 characters, leaving the reader's lines
                    // separated by CR. For example, a 60-character reply keeps characters 17 to
                    // 54.
                    s_Temp = ch_Buff.Substring(17, ch_Buff.Length - 17 - 5);

                    //取得したデータのうち0x1Fを除く部分を分解
                    var strValLine = s_Temp.Split(new[]{"\r"}, StringSplitOptions.RemoveEmptyEntries);

                    //通信先が600mコントローラの時
                    var str_Temp = "::" + iStn.ToString("X") + "0$";
                    // The expected acknowledgement is "::", the station hex digit, "0$" and its
                    // checksum. Only a first line equal to this counts as an answer from the
                    // polled station.
                    str_Temp = str_Temp + Communication.CalculateSumCheck(str_Temp, 3, str_Temp.Length);
                    if (strValLine[0] == str_Temp && strValLine.Length > 1)
                    {
                        //取得したデータのうち0x1Fを除く部分を分解した場合の[0]の部分が目的レスポンスと同じ場合
                        s_Temp = strValLine[1].Substring(18, 16);
                    }
                    //通信先が300mコントローラの時
                    else if (strValLine[0] == str_Temp && strValLine.Length == 1)
                    {
                        //取得したデータのうち0x1Fを除く部分を分解した場合の[0]の部分が目的レスポンスと同じかつ[1]が無い場合

                        //型式リードコマンドセット
                        cmd = "PCcccc0SCRW" + antennaPort + tmOutTarget.ToString("X4");
                        // When the acknowledgement came alone, a second frame ending in ?71 goes
                        // to the same station with a 3000 wait. Its reply is trimmed by 6 tail
                        // characters, one more than the first reply, before splitting.
                        addr = "::" + iStn.ToString("X") + "0?71";
                        checkSum = Communication.CalculateSumCheck(addr, 3, addr.Length);
                        addr = addr + checkSum + "\r";
                        len = addr.Length;
                        altLenHex = len.ToString("X4");
                        cmd += altLenHex;
                        cmd += addr;
                        cmd += "CKSU" + "\r";
                        Byte[] SendData2 = enc.GetBytes(cmd);
                        Communication.Comm_InternalCommandSet(SendData2, cmd.Length);
                        RcvData = await Communication.Comm_Access_Contoroller(SendData2, 3000, false); //最大３秒待つ仕様

                        //取得したデータの文字列変換
                        ch_Buff = enc.GetString(RcvData);

                        //取得したデータのうち0x1Fを除く部分
                        s_Temp = ch_Buff.Substring(17, ch_Buff.Length - 17 - 5 - 1);
                                    
                        //取得したデータのうち0x1Fを除く部分を分解
                        strValLine = s_Temp.Split(new[]{"\r"}, StringSplitOptions.RemoveEmptyEntries);
                        // strValLine[0] must hold at least 34 characters. A shorter line throws,
                        // the catch runs, and the method returns an empty header.
                        s_Temp = strValLine[0].Substring(18, 16);
                    }
                    else
                    {
                        //取得したデータのうち0x1Fを除く部分を分解した場合の[0]の部分が目的レスポンスと違う場合
                        return "";
                    }

                    //読み込んだ名前プレフィックス（ヘッダ）
                    tmNameHeader = s_Temp.Substring(0, 4);

                    //ヘッダから機種判定
                    str_RetData = s_Temp.Substring(0, 8);
                    // In this method, only these two eight-character codes change
                    // Global_SelectedModelName. Any other code leaves the earlier name in place,
                    // but rwName is still overwritten.
                    if (str_RetData == "44533130")
                    {
                        GlobalVariables.Global_SelectedModelName = "DS-10URW";
                    }
                    else if (str_RetData == "44533230")
                    {
                        GlobalVariables.Global_SelectedModelName = "DS-20URW";
                    }

                    //機種名
                    SysPm.rap.rwName = str_RetData;
                    // Port 0 updates rwName0, and every other port value updates rwName1.
                    if (antennaPort == 0)
                    {
                        SysPm.rap.rwName0 = str_RetData;
                    }
                    else
                    {
                        SysPm.rap.rwName1 = str_RetData;
                    }
                }
            }
            catch (Exception exception)
            {
            }

            // The caller compares this header with a fixed value to decide a hit. After an
            // exception it holds whatever it had at the throw, which is empty unless only the
            // model bookkeeping failed.
            return tmNameHeader;
        }

        /// <summary>
        /// Runs the whole search when the window opens, so AntennaPort must be set before the
        /// window is shown.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Encoding enc = Encoding.GetEncoding("shift_jis");

            TXT11.Text = "アンテナ" + AntennaPort + "\r";

            // Stays false while the search runs and is set again from bFound at the end.
            SysPm.bSchResult = false;

            //通信条件の総なめチェック処理
            int now = 0;
            // 1152 station polls in all. now counts polls, so now*100/maxValue gives the
            // percentage done.
            int maxValue = 2 * 3 * 1 * 2 * 6 * 16; //2：データ長(8,7)、3：パリティ、1：ストップビット、2：線式(4,2)、6：ボーレート種類、16：局番(0~15)
            // This is integer division and gives 0 here; inside the loop the 100d operand makes
            // the result a double.
            double d_now_data = (now * 100) / maxValue;
            int iBps = 0;
            int iData = 8;
            int iPar = 2;
            int iStp = 1;
            int iLn = 4;
            int iStn = 0;
            var msg = "";

            // Reader control is paused for the whole scan and resumed by RDWT_Control_Continue
            // just before Close.
            await SysPm.RDWT_Control_Pause();

            //全通信条件の総なめチェック
            for (iData = 8; iData >= 7; iData--)
            {
                // Parity runs 2, 1, 0. These are the indexes of s_Par and s_Parv in
                // ChangeSettingsForSearch, and the values later cast to System.IO.Ports.Parity
                // (Even, Odd, None).
                for (iPar = 2; iPar >= 0; iPar--)
                {
                    // This loop runs once, with 1. The stop bits actually in use are read
                    // afterwards by RDWT_GetStopBits.
                    for (iStp = 1; iStp <= 1; iStp++)
                    {
                        for (iLn = 4; iLn >= 2; iLn -= 2)
                        {
                            // Only sbps indexes 0 to 5 are tried, in list order starting at
                            // 115200, so 460800 and 921600 are never scanned here.
                            for (iBps = 0; iBps < 6; iBps++)
                            {
                                //通信条件を変更
                                var str_RetData = await ChangeSettingsForSearch(iData, iPar, iStp, iLn, iBps);


                                //ダイアログに見つけてみているパラメタを一部表示
                                TXT11.AppendText(str_RetData + "局番：0~F" + "\r");
                                TXT11.ScrollToEnd();
                                // The bar shows progress up to the previous combination, because
                                // d_now_data changes only inside the station loop. For example, on
                                // the second combination it shows 16*100/1152, about 1.4.
                                PgBarSearch.Value = d_now_data;
                                for (iStn = 0; iStn < 16; iStn++)
                                {
                                    var tmNameHeader = await CheckName(AntennaPort, iStn, iBps);
                                    now++;
                                    d_now_data = (now * 100d) / maxValue;
                                    // A hit is recognised only from the four-character header. The
                                    // break happens before iStn++ runs, so iStn keeps the station
                                    // that answered.
                                    if (tmNameHeader == "4453") bFound = true;

                                    if (bCancelScan || bFound)
                                    {
                                        SysPm.log.WriteLine("E:Cancel UHF ReaderWriter Scan " + now);
                                        break;
                                    }
                                    else
                                    {
                                        SysPm.log.WriteLine("E:UHF ReaderWriter Scan " + now);
                                    }
                                }
                                // Each loop level breaks on the same flags. Without these breaks
                                // the outer loops would advance iBps, iLn, iPar or iData past the
                                // hit before the settings are saved.
                                if (bCancelScan || bFound) break;
                            }
                            if (bCancelScan || bFound) break;
                        }
                        if (bCancelScan || bFound) break;
                    }
                    if (bCancelScan || bFound) break;
                }
                if (bCancelScan || bFound) break;
            }

            // The stop bits are read at the found station while the search's link setting is still
            // in force, before the bare SSRW below ends the search. A failed read counts as not
            // found.
            if (bFound) bFound = await RDWT_GetStopBits(AntennaPort, iStn);

            //設定コマンド送信
            msg = "PCcccc0SSRW"; //ヘッダ部分
            // This SSRW command carries no settings and is sent whether or not a reader was found;
            // its reply is read but not examined.
            msg += "CKSU" + "\r";

            Encoding enc3 = Encoding.GetEncoding("shift_jis");
            Byte[] SendData = enc3.GetBytes(msg);
            Communication.Comm_InternalCommandSet(SendData, msg.Length);
            Byte[] RcvData = await Communication.Comm_Access_Contoroller(SendData, 3000, false); //最大３秒待つ仕様
            var strRetData = enc3.GetString(RcvData);

            //パラメータOKの時
            if (bFound)
            {
                // Each value is cast from its raw loop number, and the baud rate from the parsed
                // text of sbps; for example, iBps 1 gives (EmBaudRate)57600. Port 0 fills the Ant0
                // fields and any other port fills the Ant1 fields.
                if (AntennaPort == 0)
                {
                    SysPm.rap.sDataBitsAnt0 = (EmDataBits)iData;
                    SysPm.rap.sParityAnt0 = (System.IO.Ports.Parity)iPar;
                    SysPm.rap.sWires422Ant0 = (Em422Wires)iLn;
                    SysPm.rap.sBaudRateAnt0 = (EmBaudRate)int.Parse(sbps[iBps]);
                    SysPm.rap.sStationAnt0 = iStn;
                }
                else
                {
                    SysPm.rap.sDataBitsAnt1 = (EmDataBits)iData;
                    SysPm.rap.sParityAnt1 = (System.IO.Ports.Parity)iPar;
                    SysPm.rap.sWires422Ant1 = (Em422Wires)iLn;
                    SysPm.rap.sBaudRateAnt1 = (EmBaudRate)int.Parse(sbps[iBps]);
                    SysPm.rap.sStationAnt1 = iStn;
                }
            }

            if (bFound)
            {
                SysPm.bSchResult = true;
            }
            else
            {
                SysPm.bSchResult = false;
            }

            // Control resumes only after the results are stored. Close then raises Window_Closing,
            // which only sets bCancelScan.
            await SysPm.RDWT_Control_Continue();
            Close();
        }

        /// <summary>
        /// Sends one full link setting for AntennaPort and returns a Japanese description of it for
        /// TXT11. For port 0 with 8, 2, 1, 4, 0, the payload starts
        /// "uhf_com_config0.data_len=DATA_BIT_8,uhf_com_config0.parity=PARITY_EVEN" and ends
        /// "baudrate=BPS_115200", with the entries joined by commas.
        /// </summary>
        private async Task<string> ChangeSettingsForSearch(int iData, int iPar, int iStp, int iLn, int iBps)
        {
            var msg = "";
            var str_sendcmd = "";

            //文法
            var s_Pr = "uhf_com_config" + AntennaPort + ".";
 
            // s_Par and s_Parv are indexed by iPar (0 none, 1 odd, 2 even), the first for display
            // and the second for the command.
            var s_Par = new[]
                {"なし", "奇数", "偶数"};
            var s_Parv = new[]
                {"PARITY_NONE", "PARITY_ODD", "PARITY_EVEN"};

            //希望条件文を作成
            msg = msg + "データ長：" + iData.ToString() + "ビット、";
            msg = msg + "パリティ：" + s_Par[iPar] + "、";
            // The text gives stop bits as a range whatever iStp is.
            msg += "ストップビット:1~2 ビット、";
            msg = msg + iLn.ToString() + "線式、";
            msg = msg + "通信速度：" + sbps[iBps] + "bps、";

            str_sendcmd = str_sendcmd + s_Pr + "data_len=DATA_BIT_" + iData.ToString() + ",";
            str_sendcmd = str_sendcmd + s_Pr + "parity=" + s_Parv[iPar] + ",";
            str_sendcmd = str_sendcmd + s_Pr + "stop_bit=STOP_BIT_" + iStp.ToString() + ",";
            str_sendcmd = str_sendcmd + s_Pr + "line_mode=LINE_MODE_" + iLn.ToString() + ",";
            str_sendcmd = str_sendcmd + s_Pr + "baudrate=BPS_" + sbps[iBps];

            var cmd = "PCcccc0SSRW";
            cmd = cmd + str_sendcmd;
            cmd += "CKSU" + "\r";
            Encoding enc = Encoding.GetEncoding("shift_jis");
            Byte[] SendData = enc.GetBytes(cmd);
            Communication.Comm_InternalCommandSet(SendData, cmd.Length);
            // With bDmyEnable set, the command only reaches Comm_InternalCommandSet and no reply
            // is awaited. Otherwise the reply is read but not examined.
            if (SysPm.bDmyEnable == false)
            {
                Byte[] RcvData = await Communication.Comm_Access_Contoroller(SendData, 3000, false); //最大３秒待つ仕様
                var strRetData = enc.GetString(RcvData);
            }

            return msg;
        }

        /// <summary>
        /// Reads a block from station iStn, collects the reader's lines across follow-up reads, and
        /// stores the stop bits for antennaPort in SysPm.rap. It returns false when nothing was
        /// collected, when the first line is not the station's acknowledgement, or on an exception.
        /// It returns true even when the code is neither "00" nor "01" and nothing is stored.
        /// </summary>
        private static async Task<bool> RDWT_GetStopBits(int antennaPort, int iStn)
        {
            //戻り値初期化
            var bRet = true;
            var enc = Encoding.GetEncoding("shift_jis");

            // Sent as the four hex digits "00C8".
            var tmout = 200;
            var str_RetData = "";
            var ch_Buff = "";

            Boolean b_SedEnd;
            int i_RetCode;

            try
            {
                var cmd = "PCcccc0SCRW" + antennaPort + tmout.ToString("X4");
                var addr = "::" + iStn.ToString("X") + "0?D0*100000004H";
                var checkSum = Communication.CalculateSumCheck(addr, 3, addr.Length);
                addr = addr + checkSum + "\r";
                var len = addr.Length;
                var altLenHex = len.ToString("X4");
                cmd += altLenHex;
                cmd += addr;
                cmd += "CKSU" + "\r";
                Encoding enc2 = Encoding.GetEncoding("shift_jis");
                Byte[] SendData = enc2.GetBytes(cmd);
                Communication.Comm_InternalCommandSet(SendData, cmd.Length);
                Byte[] RcvData = await Communication.Comm_Access_Contoroller(SendData, 3000, false); //最大３秒待つ仕様
                var strRetData = enc.GetString(RcvData);

                str_RetData = "";
                b_SedEnd = false;
                var i_Times = 0;
                while (true)
                {
                    // A reply of 16 characters or fewer has no four characters at offset 13 to
                    // read, so collection ends.
                    if (strRetData.Length <= 16) break;

                    // The four characters at offset 13 are parsed as hex. Only a value above 0
                    // lets the body be cut from offset 17 with a 5-character tail and split into
                    // lines.
                    i_RetCode = Convert.ToInt32(strRetData.Substring(13, 4), 16);
                    if (i_RetCode > 0)
                    {
                        //0x1Fの除去
                        strRetData = strRetData.Substring(17, strRetData.Length - 5 - 17);

                        //分解処理
                        foreach (var str_val in strRetData.Split('\r'))
                        {
                            str_RetData = str_RetData + str_val + "\r";
                            // A line longer than 5 characters with "%" or "#" at index 4 ends the
                            // collection after the current reply.
                            if (str_val.Length > 5)
                                if (str_val.Substring(4, 1) == "%" || str_val.Substring(4, 1) == "#")
                                    b_SedEnd = true;
                        }
                    }

                    i_Times += 1;
                    // At most 50 follow-up reads are sent, because the 51st pass sets b_SedEnd
                    // before another read is issued.
                    if (i_Times > 50) b_SedEnd = true;
                    if (b_SedEnd) break;

                    //リード開始コマンドの発行
                    cmd = "PCbbbb0SCRW" + antennaPort + tmout.ToString("X4") + "0000ssss" + "\r";
                    SendData = enc.GetBytes(cmd);
                    len = cmd.Length;
                    Communication.Comm_InternalCommandSet(SendData, len);
                    RcvData = await Communication.Comm_Access_Contoroller(SendData, 3000, false); //最大３秒待つ仕様
                    strRetData = enc.GetString(RcvData);
                }

                if (str_RetData.Length > 0)
                {
                    ch_Buff = str_RetData;

                    var strValLine = ch_Buff.Split(new[]{"\r"}, StringSplitOptions.RemoveEmptyEntries);
                    //通信先が600mコントローラの時
                    var str_Temp = "::" + iStn.ToString("X") + "0$";
                    str_Temp = str_Temp + Communication.CalculateSumCheck(str_Temp, 3, str_Temp.Length);
                    // This is the same acknowledgement test as in CheckName, but only the 8
                    // characters at offset 18 are kept.
                    if (strValLine[0] == str_Temp && strValLine.Length > 1)
                    {
                        ch_Buff = strValLine[1].Substring(18, 8);
                    }
                    //通信先が300mコントローラの時
                    else if (strValLine[0] == str_Temp && strValLine.Length == 1)
                    {
                        //取得したデータのうち0x1Fを除く部分を分解した場合の[0]の部分が目的レスポンスと同じかつ[1]が無い場合

                        //型式リードコマンドセット
                        cmd = "PCcccc0SCRW" + antennaPort + tmout.ToString("X4");
                        addr = "::" + iStn.ToString("X") + "0?71";
                        checkSum = Communication.CalculateSumCheck(addr, 3, addr.Length);
                        addr = addr + checkSum + "\r";
                        len = addr.Length;
                        altLenHex = len.ToString("X4");
                        cmd += altLenHex;
                        cmd += addr;
                        cmd += "CKSU" + "\r";
                        Byte[] SendData2 = enc2.GetBytes(cmd);
                        Communication.Comm_InternalCommandSet(SendData2, cmd.Length);
                        RcvData = await Communication.Comm_Access_Contoroller(SendData2, 3000, false); //最大３秒待つ仕様
                        strRetData = enc2.GetString(RcvData);

                        //取得したデータのうち0x1Fを除く部分を分解
                        ch_Buff = strRetData.Substring(17, strRetData.Length - 18 - 5);
                        strValLine = ch_Buff.Split(new[]{"\r"}, StringSplitOptions.RemoveEmptyEntries);
                        ch_Buff = strValLine[0].Substring(18, 8);
                    }
                    else
                    {
                        //取得したデータのうち0x1Fを除く部分を分解した場合の[0]の部分が目的レスポンスと違う場合
                        return false;
                    }

                    var temp3 = "";
                    // Characters 6 and 7 of the 8 kept hold the stop-bit code; for example, a
                    // value ending in "01" gives StopBits.Two.
                    temp3 = ch_Buff.Substring(6, 2);
                    //これを見ると、ストップビットは00が１で01が２だとわかる
                    if (antennaPort == 0)
                        switch (temp3)
                        {
                            // Port 0 stores into the Ant0 field and port 1 into the Ant1 field;
                            // any other port stores nothing.
                            case "00": SysPm.rap.sStopBitsAnt0 = StopBits.One; break;
                            case "01": SysPm.rap.sStopBitsAnt0 = StopBits.Two; break;
                        }
                    else if (antennaPort == 1) 
                        switch (temp3)
                        {
                            case "00": SysPm.rap.sStopBitsAnt1 = StopBits.One; break;
                            case "01": SysPm.rap.sStopBitsAnt1 = StopBits.Two; break;
                        }
                }
                else
                {
                    bRet = false;
                }
            }
            catch (Exception exception)
            {
                // Any exception, such as a short reply failing a Substring, gives false.
                // Window_Loaded then treats the search as not found.
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Closing the window, including the Close at the end of Window_Loaded, sets bCancelScan.
        /// During a scan this stops the loops after the current CheckName.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bCancelScan = true;
        }
    }
}
