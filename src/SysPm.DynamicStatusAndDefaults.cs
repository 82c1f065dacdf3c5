/*
 * Builds framed text commands for a reader controller, sends them through the shared Communication
 * layer, and parses the replies into the shared rap parameter object. One routine writes an
 * inventory-settings block for an antenna, polls for more data until an end marker arrives, checks
 * the reply, and sends a second query when only an acknowledgment came back. Another requests the
 * dynamic status report, splits its comma-separated Key=Data body with two helpers, and maps each
 * value to enum, bool or string fields on rap. The remaining methods reset an AppInfo to the
 * values of a fresh instance, group by group, and clamp host-side connection fields to accepted
 * ranges. Every send is Shift_JIS text passed to Comm_InternalCommandSet and then awaited through
 * Comm_Access_Contoroller.
 */
using DS60MUComm;
using System;
using System.Text;
using System.Threading.Tasks;

namespace DS60MUApp
{
    partial class SysPm
    {
        /// <summary>
        /// Returns true in two cases: the collected reply starts with this station's acknowledgment
        /// line and has at least one more line, or only the acknowledgment arrived and the first
        /// record of a follow-up query has '#'. An empty collected reply, any other first line, or
        /// any exception gives false. bank is written in hexadecimal, so values 0 to 15 take one
        /// character.
        /// </summary>
        private static async Task<bool> RDWT_OperationSettings_WriteBlock5(int antennaPort, int bank)
        {

            // The same encoding turns the command into bytes and decodes every reply. It is
            // obtained outside the try block, so a failure to get it is not turned into a false
            // result.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("shift_jis");
            bool bRet = true;

            // The value goes into the outer header as four hex digits, so 200 becomes "00C8". At
            // the 10 ms unit noted here that is 2000 ms.
            int timeOut = 200;       //Read/Write通信 タイムアウト時間 Timeout=0（10ms)～9999（99990ms）
            // The station number comes from the per-antenna setting. A port other than 0 or 1
            // leaves it at 0, which then appears as "0" in both the inner frame and the expected
            // acknowledgment.
            int iStn = 0;
            if(antennaPort == 0)
               iStn = rap.wStationAnt0;   //通信局番
            else if(antennaPort == 1)
                iStn = rap.wStationAnt1;   //通信局番

            // Frame building, sending and reply checks all run inside this try. A reply too short
            // for a Substring call, or a non-hex length field, therefore ends as false instead of
            // an exception to the caller.
            try
            {
                //PCccccb0SCRWhhhhTTTTssss

                string str = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");


                //command 3
                string s = "::" + iStn.ToString("X") + "0?D3*5" + bank.ToString("X") + "00000005H";
                //セレクション条件
                string str_Sel = "";
                // Each of the five switches below turns an enum setting into a two-character code
                // for the inner frame. An enum value not listed leaves its string empty, which
                // makes the frame two characters shorter and moves every later field.
                switch (rap.rwSEL)
                {
                    case EmSEL.AllTag00:
                        str_Sel = "00";
                        break;
                    case EmSEL.AllTag01:
                        str_Sel = "01";
                        break;
                    case EmSEL.NotSelectedTag:
                        str_Sel = "02";
                        break;
                    case EmSEL.InSelectedTag:
                        str_Sel = "03";
                        break;
                }

                //セッションフラグ
                string str_Flg = "";
                // The session flag maps S0..S3 to "00".."03".
                switch (rap.rwSesFlag)
                {
                    case EmSesFlag.S0:
                        str_Flg = "00";
                        break;
                    case EmSesFlag.S1:
                        str_Flg = "01";
                        break;
                    case EmSesFlag.S2:
                        str_Flg = "02";
                        break;
                    case EmSesFlag.S3:
                        str_Flg = "03";
                        break;
                }

                //Flag Target
                string str_Tgt = "";
                // Flag target has three codes: A, B, or both as "02".
                switch (rap.rwFlagTarget)
                {
                    case EmFlagTarget.A:
                        str_Tgt = "00";
                        break;

                    case EmFlagTarget.B:
                        str_Tgt = "01";
                        break;

                    case EmFlagTarget.A_B:
                        str_Tgt = "02";
                        break;

                }
                //Q値 アロー可変
                string str_Q = "";
                // Q values map one to one to two uppercase hex digits, e.g. Q0A gives "0A" and Q0F
                // gives "0F".
                switch (rap.rwQValue)
                {
                    case EmQValue.Q00:
                        str_Q = "00";
                        break;

                    case EmQValue.Q01:
                        str_Q = "01";
                        break;

                    case EmQValue.Q02:
                        str_Q = "02";
                        break;

                    case EmQValue.Q03:
                        str_Q = "03";
                        break;

                    case EmQValue.Q04:
                        str_Q = "04";
                        break;

                    case EmQValue.Q05:
                        str_Q = "05";
                        break;

                    case EmQValue.Q06:
                        str_Q = "06";
                        break;

                    case EmQValue.Q07:
                        str_Q = "07";
                        break;

                    case EmQValue.Q08:
                        str_Q = "08";
                        break;

                    case EmQValue.Q09:
                        str_Q = "09";
                        break;

                    case EmQValue.Q0A:
                        str_Q = "0A";
                        break;

                    case EmQValue.Q0B:
                        str_Q = "0B";
                        break;

                    case EmQValue.Q0C:
                        str_Q = "0C";
                        break;

                    case EmQValue.Q0D:
                        str_Q = "0D";
                        break;

                    case EmQValue.Q0E:
                        str_Q = "0E";
                        break;

                    case EmQValue.Q0F:
                        str_Q = "0F";
                        break;

                }
                //Q値調整タイプ
                string str_Adj = "";
                // The adjustment type is "00" for static and "01" for dynamic.
                switch (rap.rwQueryAdjust)
                {
                    case EmQueryAdjust.Static:
                        str_Adj = "00";
                        break;
                    case EmQueryAdjust.Dynamic:
                        str_Adj = "01";
                        break;
                }

                // The append order fixes the field positions after the "H" marker: selection,
                // session flag, target, Q value, then adjustment type. The device reads them by
                // position, so reordering these lines changes the meaning of the command.
                s += str_Sel; //00=AllTag00 01=AllTag01
                s += str_Flg;
                s += str_Tgt; //ByteDataB 00=A 01=B 02=A-B
                s += str_Q;
                s += str_Adj;

                // The sum check covers s from index 3 to its end, so it must run after all five
                // fields are appended. The carriage return added after it is counted in the length
                // below but not in the sum.
                string sum = DS60MUComm.Communication.CalculateSumCheck(s, 3, s.Length);
                s = s + sum + "\r";

                // The inner frame length, sum and trailing '\r' included, is written as four
                // uppercase hex digits between the outer header and the inner frame. A
                // 32-character inner frame gives "0020".
                int l = s.Length;
                string sTmp;

                sTmp = l.ToString("X4");
                str += sTmp;
                str += s;

                // "CKSU\r" closes the outer frame after the inner one.
                str += "CKSU\r";
                byte[] res = enc.GetBytes(str);

                // The byte count passed is str.Length. It matches the encoded byte length because
                // the command built here holds only single-byte characters.
                Communication.Comm_InternalCommandSet(res, str.Length);
                // The reply bytes, awaited with 3000 passed as the wait, are decoded with the same
                // Shift_JIS encoding before parsing.
                byte[] data = await Communication.Comm_Access_Contoroller(res, 3000, false);
                string str_resData = enc.GetString(data);

                // str_RetData collects every reply line, each ended again with '\r', across the
                // first reply and all follow-up polls. The status check after the loop reads only
                // this text.
                string str_RetData = "";
                bool b_EndFlag = false;
                int i_Times = 0;
                int i_BudTmp = 0;
                // Each pass collects lines from the current reply, then either stops or sends a
                // zero-length poll for more data. It stops when a reply is 16 characters or
                // shorter, when a collected line has '%' or '#' at index 4, or after 51 replies.
                while (true)
                {
                    // A reply of 16 characters or fewer has no data after the 17-character header,
                    // so collection ends with what has been gathered.
                    if (str_resData.Length <= 16)
                    {
                        break;
                    }
                    string str_Result = str_resData.Substring(11, 2);
                    // The four characters at index 13 are parsed as a hex count of carried data.
                    // "0010" gives 16, and 0 means nothing is collected from this reply, though it
                    // still counts toward the 51-reply cap.
                    i_BudTmp = Convert.ToInt32(str_resData.Substring(13, 4), 16);

                    if (i_BudTmp > 0)
                    {
                        // Keeps the characters from index 17 up to five before the end, dropping
                        // the header and a five-character trailer. A 40-character reply keeps 18
                        // characters starting at index 17.
                        str_resData = str_resData.Substring(17, str_resData.Length - 5 - 17);

                        int ii = 0;
                        // Splitting on '\r' leaves a last empty piece when the data ends in '\r'.
                        // That piece is also stored with a '\r', and RemoveEmptyEntries drops such
                        // pieces later.
                        string[] strTmpSprit = str_resData.Split('\r');
                        foreach (string list in strTmpSprit)
                        {
                            ii++;
                            str_RetData += list + '\r';
                            // Index 4 is read only on lines longer than five characters. That is
                            // the position of '$' in the acknowledgment built below, and here '%'
                            // or '#' there marks the final data line.
                            if (list.Length > 5)
                            {
                                string str_EndCodeLine = list.Substring(4, 1);
                                if ((str_EndCodeLine == "%") || (str_EndCodeLine == "#"))
                                {
                                    b_EndFlag = true;
                                }
                            }
                        }
                    }


                    // Counting every pass caps the exchange at the first reply plus 50 polls. A
                    // device that never sends an end marker therefore cannot keep this loop
                    // running.
                    i_Times++;
                    if (i_Times > 50)
                    {
                        b_EndFlag = true;
                    }
                    if (b_EndFlag == true)
                        break;

                    //次のデータを読込む
                    str = "PCbbbb0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");
                    // The poll reuses the outer header with length "0000" and no inner frame,
                    // asking the controller for the next buffered data on the same antenna port.
                    str += "0000ssss\r";   //EOT

                    res = enc.GetBytes(str);
                    // As with the first send, the string length serves as the byte count.
                    l = str.Length;
                    Communication.Comm_InternalCommandSet(res, l);
                    data = await Communication.Comm_Access_Contoroller(res, 3000, false);
                    str_resData = enc.GetString(data);
                }

                //ステータス確認
                if (str_RetData.Length <= 0)
                {
                    // Nothing collected means no reply carried data, so the write is reported as
                    // failed with no further checks.
                    return false;
                }
                // Lines are compared without their '\r', and the empty pieces from the collection
                // loop are removed here.
                string[] strRes = str_RetData.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                // The expected acknowledgment is "::", the station in hex, "0$", then the sum
                // check of that text from index 3. For station 1 it begins "::10$".
                string ck = "::" + iStn.ToString("X") + "0$";
                ck += DS60MUComm.Communication.CalculateSumCheck(ck, 3, ck.Length);
                // There are three outcomes: acknowledgment plus more lines leaves bRet true;
                // acknowledgment alone sends the follow-up query; anything else returns false. If
                // every collected piece was empty, strRes has no elements and strRes[0] throws,
                // which the catch turns into false.
                if ((strRes[0] != ck) || (strRes.Length < 2))
                {
                    if ((strRes[0] == ck) && (strRes.Length < 2))
                    {
                        // The follow-up query is framed like the write: outer header, four-hex
                        // inner length, inner frame "::" plus station plus "0?71" with its sum
                        // check and '\r', then "CKSU\r". Its reply is read once, with no polling
                        // loop.
                        str = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");
                        s = "::" + iStn.ToString("X") + "0?71";
                        sum = DS60MUComm.Communication.CalculateSumCheck(s, 3, s.Length);
                        s = s + sum + "\r";

                        l = s.Length;

                        sTmp = l.ToString("X4");
                        str += sTmp;
                        str += s;

                        str += "CKSU\r";
                        res = enc.GetBytes(str);

                        Communication.Comm_InternalCommandSet(res, str.Length);
                        data = await Communication.Comm_Access_Contoroller(res, 3000, false);
                        str_resData = enc.GetString(data);

                        // Drops the 17-character header and 6 trailing characters before splitting
                        // the reply into lines. The write counts as done only on a '#' record.
                        strRes = str_resData.Substring(17, str_resData.Length - 18 - 5).Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                        // Only the first line of the follow-up reply is checked. A reply under 23
                        // characters, or one with no lines after stripping, throws here and the
                        // catch sets false.
                        if (strRes[0].Substring(4, 1) != "#") bRet = false;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception object is discarded, so every failure inside the try becomes a
                // plain false with nothing logged.
                bRet = false;
            }



            return bRet;
        }

        /// <summary>
        /// Strips a reply down to its comma-separated Key=Data body and returns the pieces. Null is
        /// returned only for a reply under 18 characters. A non-"00" result code, a wrong number of
        /// entries, or a piece without exactly one '=' is logged, and the array is still returned
        /// for GetDataFromKey to search.
        /// </summary>
        private static string[] CkResponseKeyAndData(string strResponse, int NumSprit)
        {
            if (strResponse.Length < 18)
            {
                log.WriteLine("ER,Response too short");
                return null;
            }
            // The two-character result code at index 11 is only logged when it is not "00".
            // Parsing continues, so a failing report still updates the fields its keys supply.
            if (strResponse.Substring(11, 2) != "00")
            {
                log.WriteLine("ER,ERROR Response [" + strResponse.Substring(11, 2) + "]");
            }
            // The five trailing characters go first, then the first 13, so the body starts at
            // index 13 of the received text. A 30-character reply gives the 12 characters at
            // indices 13 to 24.
            strResponse = strResponse.Substring(0, strResponse.Length - 5);
            strResponse = strResponse.Substring(13);
            // NumSprit is the expected number of entries, e.g. 49 for the dynamic status report.
            // Too few or too many are logged but do not stop parsing, and missing keys are handled
            // later by GetDataFromKey.
            string[] strSprit = strResponse.Split(',');
            if (strSprit.Length < NumSprit)
            {
                log.WriteLine("ER,Response comma too short");
            }
            else if (strSprit.Length > NumSprit)
            {
                log.WriteLine("ER,Response comma too large");
            }
            foreach (string ss in strSprit)
            {
                // A value that itself contains '=' splits into more than two parts and is logged
                // here. GetDataFromKey then skips it as well.
                string[] ssSprit = ss.Split('=');
                if (ssSprit.Length != 2)
                {
                    log.WriteLine("ER,Response format Key=Data Error " + ss);
                }
            }
            return strSprit;
        }

        /// <summary>
        /// Scans every entry and keeps the value of the last one whose key matches exactly, so with
        /// a duplicate key the later value wins. Entries without exactly one '=' are skipped. A
        /// missing key is logged and gives an empty string instead of null, so a key present with
        /// an empty value looks the same as a missing one to callers.
        /// </summary>
        private static string GetDataFromKey(string sKey, string[] strSplit)
        {
            string str_Retu = null;
            foreach (string ss in strSplit)
            {
                string[] ssSprit = ss.Split('=');
                if (ssSprit.Length == 2)
                {
                    if (ssSprit[0] == sKey)
                        str_Retu = ssSprit[1];
                }
            }
            if (str_Retu == null)
            {
                log.WriteLine("ER,Response " + sKey + " not found");
                str_Retu = "";
            }
            return str_Retu;
        }

        /// <summary>
        /// Requests the dynamic status report and writes each decoded value into rap, plus the two
        /// antenna comparison copies. Once the reply parses, the method returns true. A missing or
        /// unexpected value falls back to a per-field default, or leaves the field as it was,
        /// without failing the call. In dummy mode it returns true without sending anything or
        /// touching rap.
        /// </summary>
        public static async Task<bool> Comm_S_Status_DYNA()
        {
            //ステータス読込み
            bool bRet = true;
            if (SysPm.bDmyEnable)
            {
                return true;
            }
            // With no open connection nothing is sent and rap keeps its previous values.
            if (SysPm.bOpened == false)
            {   //通信できない
                return false;
            }

            String str, s;
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("shift_jis");

            //ステータス取得コマンド
            str = "PCcccc0SSTS";

            // This command has no station, length or sum fields: just the header, the report name
            // "DYNA" and the closing "CKSU\r".
            str += "DYNA";

            str += "CKSU\r";

            //バイナリに変換してから送信
            byte[] res = enc.GetBytes(str);

            Communication.Comm_InternalCommandSet(res, str.Length);
            byte[] data = await Communication.Comm_Access_Contoroller(res, 3000, false);

            // A one-byte array holding 0 is treated as no reply; any other content goes on to
            // parsing.
            if ((data.Length == 1) && (data[0] == 0))
            {    //no reply
                return false;
            }

            string s_res = enc.GetString(data);

            // 49 entries are expected. Null comes back only for a reply under 18 characters, and
            // in that case no rap field is changed.
            string[] strRes = CkResponseKeyAndData(s_res, 49);
            if (strRes == null)
            {
                return false;
            }

            // "0", "1" and "2" map to the three connection states. Any other text, including the
            // empty string for a missing key, counts as no connection.
            s = GetDataFromKey("ANTCN0", strRes );
            if (s == "0")
            {   /* ０＝ＵＨＦ非接続 */
                rap.rbANTCN0 = EmANTCN.NoConnection;   //通信不可
            }
            else if (s == "1")
            {   /* １＝マイクロ波接続 */
                rap.rbANTCN0 = EmANTCN.MicroWave;  //マイクロ波        
            }
            else if (s == "2")
            {   /* ２＝ＵＨＦ接続 */
                rap.rbANTCN0 = EmANTCN.UHF;            //UHF
            }
            else
            {
                rap.rbANTCN0 = EmANTCN.NoConnection;   //通信不可
            }
            // The decoded state is copied into rbANTCN0_Sts before the override below, so that
            // copy holds what the device reported.
            rbANTCN0_Sts = rap.rbANTCN0;			//ステータス比較用
            // This check reads rap.rbAT0 before the AT0 key is parsed further down, so it sees the
            // LED state from the previous status read. When external power is set and that LED was
            // orange, the shown connection becomes MicroWave.
            if ((rap.wbExtPwAnt0) && (rap.rbAT0 == EmAT0.LightONOrange))
            {   //強制動作　タグオートオレージ点灯
                rap.rbANTCN0 = EmANTCN.MicroWave;  //マイクロ波                    
            }

            s = GetDataFromKey("ANTCN1", strRes);
            if (s == "0")
            {   /* ０＝ＵＨＦ非接続 */
                rap.rbANTCN1 = EmANTCN.NoConnection;   //通信不可
            }
            else if (s == "1")
            {   /* １＝マイクロ波接続 */
                rap.rbANTCN1 = EmANTCN.MicroWave;  //マイクロ波        
            }
            else if (s == "2")
            {   /* ２＝ＵＨＦ接続 */
                rap.rbANTCN1 = EmANTCN.UHF;            //UHF
            }
            else
            {
                rap.rbANTCN1 = EmANTCN.NoConnection;   //通信不可
            }
            rbANTCN1_Sts = rap.rbANTCN1;			//ステータス比較用
            // The same ordering applies to antenna 1: rbAT1 here still holds the previous read's
            // LED state.
            if ((rap.wbExtPwAnt1) && (rap.rbAT1 == EmAT1.LightONOrange))
            {   //強制動作　タグオートオレージ点灯
                rap.rbANTCN1 = EmANTCN.MicroWave;  //マイクロ波                    
            }

            s = GetDataFromKey("ETHL", strRes);
            // Only "1" means link down. Any other value, including an empty string for a missing
            // key, shows as link up.
            if (s != "1")
            {
                rap.rbETHL = EmETHL.LinkUp;
            }
            else
            {
                rap.rbETHL = EmETHL.LinkDown;
            }

            s = GetDataFromKey("BAT", strRes);
            // Likewise, only "1" marks the battery low and everything else reads as normal.
            if (s != "1")
            {
                rap.rbBAT = EmBAT.Normal;  //ﾊﾞｯﾃﾘｰ状態 １＝異常、０＝正常
            }
            else
            {
                rap.rbBAT = EmBAT.Low;  //ﾊﾞｯﾃﾘｰ状態 １＝異常、０＝正常
            }

            s = GetDataFromKey("ERR", strRes);
            // "00" alone marks normal status, and rbErrorInfo then keeps whatever text it already
            // held. Any other code, including an empty one, clears rbOS and sets rbErrorInfo to
            // the looked-up message followed by the code in parentheses, so code "1A" ends in
            // "(1A)".
            if (s == "00")
            {
                rap.rbOS = true;
            }
            else
            {   /* 否正常状態 */
                rap.rbOS = false;
                rap.rbErrorInfo = ErrorCodesDictionary.GetErrorMessages(s )+"("+ s + ")"; //エラーコード追加
            }


            s = GetDataFromKey("NT", strRes);
            // NT and UT are stored as received, with no checks. A missing key stores an empty
            // string.
            rap.rbNT = s;

            s = GetDataFromKey("UT", strRes);
            rap.rbUT = s;

            //無線LAN強度表示
            try
            {
                // A missing key gives "", and Convert.ToInt32 throws FormatException on it as on
                // any non-numeric text. The catch only logs, so rbRSTR keeps its previous value.
                s = GetDataFromKey("RSTR", strRes);
                rap.rbRSTR = Convert.ToInt32(s);
            }
            catch (Exception eee)
            {
                log.WriteLine("ER,Exception RSTR Value");
            }

            s = GetDataFromKey("232S", strRes);
            // Each timestamp here and in the eleven blocks below is stored as received unless it
            // contains "1900/01/00". Such a value is replaced by the no-record resource text. A
            // missing key stores an empty string, since "" does not contain the marker.
            if (s.Contains("1900/01/00") == false)
            { 
                rap.rb232S = s;
            }
            else
            {
                rap.rb232S = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("232R", strRes);
            if (s.Contains("1900/01/00") == false)
            {
                rap.rb232R = s;
            }
            else
            {
                rap.rb232R = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("422S", strRes);
            if (s.Contains("1900/01/00") == false)
            {
                rap.rb422S = s;
            }
            else
            {
                rap.rb422S = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("422R", strRes);
            if (s.Contains("1900/01/00") == false)
            {
                rap.rb422R = s;
            }
            else
            {
                rap.rb422R = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("ET0S", strRes);
            if (s.Contains("1900/01/00") == false)
            {
                rap.rbET0S = s;
            }
            else
            {
                rap.rbET0S = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("ET0R", strRes);
            if (s.Contains("1900/01/00") == false)
            {
                rap.rbET0R = s;
            }
            else
            {
                rap.rbET0R = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("ET1S", strRes);
            if (s.Contains("1900/01/00") == false)
            {
                rap.rbET1S = s;
            }
            else
            {
                rap.rbET1S = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("ET1R", strRes);
            if (s.Contains("1900/01/00") == false)
            {
                rap.rbET1R = s;
            }
            else
            {
                rap.rbET1R = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("AT0S", strRes);
            if (s.Contains("1900/01/00") == false)
            {
                rap.rbAT0S = s;
            }
            else
            {
                rap.rbAT0S = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("AT0R", strRes);
            if (s.Contains("1900/01/00") == false)
            {
                rap.rbAT0R = s;
            }
            else
            {
                rap.rbAT0R = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("AT1S", strRes);
            if (s.Contains("1900/01/00") == false)
            {
                rap.rbAT1S = s;
            }
            else
            {
                rap.rbAT1S = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("AT1R", strRes);
            if (s.Contains("1900/01/00") == false)
            {
                rap.rbAT1R = s;
            }
            else
            {
                rap.rbAT1R = Properties.Resources.NoCommunicationRecordStamp; // "通信機能があっても通信してない";
            }

            s = GetDataFromKey("COMIF", strRes);
            // "3", "4" and "5" all map to the network interface: IPv6 when the application's
            // current NowIF is IPv6, otherwise IPv4. Any other value, including a missing key,
            // leaves rap.rNowIF unchanged.
            if (s == "0")
            {	/* ０＝ＵＳＢ時 */
                rap.rNowIF = EmConnect.USB;
            }
            else if (s == "1")
            {	/* １＝ＲＳ２３２Ｃ時 */
                rap.rNowIF = EmConnect.RS232C;
            }
            else if (s == "2")
            {	/* ２＝ＲＳ４２２時 */
                rap.rNowIF = EmConnect.RS422;
            }
            else if (s == "3")
            {	/* ３＝無線LAN時 */
                rap.rNowIF = EmConnect.IPv4;
                if (NowIF == EmConnect.IPv6)
                    rap.rNowIF = EmConnect.IPv6;
            }
            else if (s == "4")
            {    // 無線LANType1
                rap.rNowIF = EmConnect.IPv4;
                if (NowIF == EmConnect.IPv6)
                    rap.rNowIF = EmConnect.IPv6;
            }
            else if (s == "5") { 
                // 無線LANType2
                rap.rNowIF = EmConnect.IPv4;
                if (NowIF == EmConnect.IPv6)
                    rap.rNowIF = EmConnect.IPv6;
            }

            s = GetDataFromKey("I0", strRes);
            // This input, and every input, plug, power, USB, send and receive flag below, accepts
            // only "0" or "1". Any other text, including a missing key, reads as false.
            if ((s == "0") || (s == "1"))
            {
                rap.rbI0 = (s == "1");  //ＤＩ状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbI0 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("I1", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbI1 = (s == "1");  //ＤＩ状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbI1 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("I2", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbI2 = (s == "1");  //ＤＩ状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbI2 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("I3", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbI3 = (s == "1");  //ＤＩ状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbI3 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("I4", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbI4 = (s == "1");  //ＤＩ状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbI4 = false;//エラー時はＯＦＦ
            }
            s = GetDataFromKey("I5", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbI5 = (s == "1");  //ＤＩ状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbI5 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("I6", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbI6 = (s == "1");  //ＤＩ状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbI6 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("I7", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbI7 = (s == "1");  //ＤＩ状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbI7 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OA0", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOA0 = (s == "1");  //OUTAﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOA0 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OA1", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOA1 = (s == "1");  //OUTAﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOA1 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OA2", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOA2 = (s == "1");  //OUTAﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOA2 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OA3", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOA3 = (s == "1");  //OUTAﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOA3 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OB0", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOB0 = (s == "1");  //OUTBﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOB0 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OB1", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOB1 = (s == "1");  //OUTBﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOB1 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OB2", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOB2 = (s == "1");  //OUTBﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOB2 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OB3", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOB3 = (s == "1");  //OUTBﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOB3 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OB4", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOB4 = (s == "1");  //OUTBﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOB4 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OB5", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOB5 = (s == "1");  //OUTBﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOB5 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OB6", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOB6 = (s == "1");  //OUTBﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOB6 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("OB7", strRes);
            if ((s == "0") || (s == "1"))
            {
                rap.rbOB7 = (s == "1");  //OUTBﾌﾟﾗｸﾞ挿入状態 １＝挿入、０＝未挿入
            }
            else
            {
                rap.rbOB7 = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("PWR", strRes);
            if ((s == "0") || (s == "1"))
            {   /* ０＝OFF １＝ON */
                rap.rbPWR = (s == "1");  //電源状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbPWR = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("RUN", strRes);
            // RUN accepts codes 0 to 2. Anything else shows the LED as off.
            if (s == "0")
            {   /* ０＝消灯 */
                rap.rbRUN = EmRUN.LightOFF;          //RUN　LED状態　消灯
            }
            else if (s == "1")
            {   /* １＝緑点灯 */
                rap.rbRUN = EmRUN.LightON;            //RUN　LED状態　点灯
            }
            else if (s == "2")
            {   /* ２＝緑点滅 */
                rap.rbRUN = EmRUN.LightBlink;          //RUN　LED状態　点滅
            }
            else
            {
                rap.rbRUN = EmRUN.LightOFF;          //RUN　LED状態　消灯
            }
            
            s = GetDataFromKey("USB", strRes);
            if ((s == "0") || (s == "1"))
            {   /* ０＝OFF １＝ON */
                rap.rbUSB = (s == "1");  //USB接続状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbUSB = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("AT0", strRes);
            // AT0 uses six codes, 0 to 5, and anything else is off. The value stored here is what
            // the antenna 0 override reads on the next call.
            if (s == "0")
            {   /* ０＝消灯 */
                rap.rbAT0 = EmAT0.LightOFF;          //AT0　LED状態　消灯
            }
            else if (s == "1")
            {   /* １＝赤点灯 */
                rap.rbAT0 = EmAT0.LightONRed;            //AT0　LED状態　赤点灯
            }
            else if (s == "2")
            {   /* ２＝橙点灯 */
                rap.rbAT0 = EmAT0.LightONOrange;          //AT0　LED状態　橙点灯
            }
            else if (s == "3")
            {   /* ３＝橙点滅 */
                rap.rbAT0 = EmAT0.LightBlinkOrange;          //AT0　LED状態　橙点滅
            }
            else if (s == "4")
            {   /* ４＝緑点灯 */
                rap.rbAT0 = EmAT0.LightONGreen;            //AT0　LED状態　緑点灯
            }
            else if (s == "5")
            {   /* ５＝緑点滅 */
                rap.rbAT0 = EmAT0.LightBlinkGreen;          //AT0　LED状態　緑点滅
            }
            else
            {
                rap.rbAT0 = EmAT0.LightOFF;          //AT0　LED状態　消灯
            }

            s = GetDataFromKey("AT1", strRes);
            // AT1 follows the same six-code mapping and feeds the antenna 1 override on the next
            // call.
            if (s == "0")
            {   /* ０＝消灯 */
                rap.rbAT1 = EmAT1.LightOFF;          //AT1　LED状態　消灯
            }
            else if (s == "1")
            {   /* １＝赤点灯 */
                rap.rbAT1 = EmAT1.LightONRed;            //AT1　LED状態　赤点灯
            }
            else if (s == "2")
            {   /* ２＝橙点灯 */
                rap.rbAT1 = EmAT1.LightONOrange;          //AT1　LED状態　橙点灯
            }
            else if (s == "3")
            {   /* ３＝橙点滅 */
                rap.rbAT1 = EmAT1.LightBlinkOrange;          //AT1　LED状態　橙点滅
            }
            else if (s == "4")
            {   /* ４＝緑点灯 */
                rap.rbAT1 = EmAT1.LightONGreen;            //AT1　LED状態　緑点灯
            }
            else if (s == "5")
            {   /* ５＝緑点滅 */
                rap.rbAT1 = EmAT1.LightBlinkGreen;          //AT1　LED状態　緑点滅
            }
            else
            {
                rap.rbAT1 = EmAT1.LightOFF;          //AT1　LED状態　消灯
            }


            s = GetDataFromKey("SD", strRes);
            if ((s == "0") || (s == "1"))
            {   /* ０＝OFF １＝ON */
                rap.rbSD = (s == "1");  //データ送信状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbSD = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("RD", strRes);
            if ((s == "0") || (s == "1"))
            {   /* ０＝OFF １＝ON */
                rap.rbRD = (s == "1");  //データ受信状態 １＝ＯＮ、０＝ＯＦＦ
            }
            else
            {
                rap.rbRD = false;//エラー時はＯＦＦ
            }

            s = GetDataFromKey("ER", strRes);
            // ER accepts codes 0 to 3, where 3 is the low-power state. Anything else is off.
            if (s == "0")
            {   /* ０＝消灯 */
                rap.rbER = EmER.LightOFF;          //ER　LED状態　消灯
            }
            else if (s == "1")
            {   /* １＝点灯 */
                rap.rbER = EmER.LightON;            //ER　LED状態　点灯
            }
            else if (s == "2")
            {   /* ２＝点滅 */
                rap.rbER = EmER.LightBlink;          //ER　LED状態　点滅
            }
            else if (s == "3")
            {   /* ３＝低電圧 */
                rap.rbER = EmER.LowPower;          //ER　LED状態　低電圧
            }
            else
            {
                rap.rbER = EmER.LightOFF;          //ER　LED状態　消灯
            }

            // bRet is never changed after it is set, so every path that reaches this line returns
            // true.
            return bRet;
        }

        public static void InitializePm(ref AppInfo ap)
        {
            // Passing 1 for both flags resets every group.
            InitializePm(ref ap, 1, 1);
        }
        /// <summary>
        /// Copies values from a freshly built AppInfo into ap. ap is passed by ref, so the caller's
        /// variable is what gets updated. A nonzero ConnectInitializeFlg resets the host-side
        /// connection settings. A nonzero AntWithoutBaseFlg resets the base unit's serial and IP
        /// settings, each antenna's serial settings, and the distribution, trigger, log and
        /// password settings. The remaining fields are reset whatever the flags.
        /// </summary>
        public static void InitializePm(ref AppInfo ap, int ConnectInitializeFlg, int AntWithoutBaseFlg)
        {
            // All default values come from AppInfo's own construction, so editing them there
            // changes what this method and CkConnectPm reset to.
            AppInfo apDefault = new AppInfo();
            if (ConnectInitializeFlg != 0)
            {
                // This block covers how the application itself connects: auto-connect choice, both
                // serial ports and both IP endpoints.
                ap.bAutoConnectFlg	= apDefault.bAutoConnectFlg;	/* 自動接続する／しない */
                ap.AutoConnect	    = apDefault.AutoConnect;      /* 自動接続時の接続方法 */
                ap.LastConnect	    = apDefault.LastConnect;      /* 最後に接続した時の接続方法 */
                ap.sComNo232c	    = apDefault.sComNo232c;       /* COM No232c string@ "COM3" etc */
                ap.BaudRate232c	    = apDefault.BaudRate232c;     /* 9600/19200/38400/115200 */
                ap.DataBits232c	    = apDefault.DataBits232c;     /* data bits  7/8 */
                ap.StopBits232c	    = apDefault.StopBits232c;     /* Stop bits 1/2 */
                ap.Parity232c	    = apDefault.Parity232c;       	/* parity flag none,even,odd,mark(1),space(0) */
                ap.handshake232c    = apDefault.handshake232c;     	/* handshake 0:0ff 2:rts cts */
                ap.sComNo422	    = apDefault.sComNo422;        	/* COM No232c string@ "COM3" etc */
                ap.BaudRate422	    = apDefault.BaudRate422;      	/* 9600/19200/38400/115200 */
                ap.DataBits422	    = apDefault.DataBits422;      	/* data bits  7/8 */
                ap.Parity422	    = apDefault.Parity422;        	/* parity flag none,even,odd,mark(1),space(0) */
                ap.handshake422	    = apDefault.handshake422;     	/* handshake 0:0ff 2:rts cts */
                ap.Station422	    = apDefault.Station422;       	/* 通信局番 */
                ap.Wires422	        = apDefault.Wires422;         	/* 422 ::= two wire 0 / 4 wire 1 */
                ap.TR422 	        = apDefault.TR422;            	/* 422 ::= ターミナゼーション OFF 0 / ON 1 */
                ap.IPv4Address	    = apDefault.IPv4Address;	    	/* IPｱﾄﾞﾚｽ IPv4 ver */
                ap.IPv4Port	        = apDefault.IPv4Port;  	    	/* IPﾎﾟｰﾄ番号 IPv4 ver */
                ap.IPv6Address	    = apDefault.IPv6Address;	    	/* IPｱﾄﾞﾚｽ IPv6 ver */
                ap.IPv6Port	        = apDefault.IPv6Port;  	    	/* IPﾎﾟｰﾄ番号 IPv6 ver */
            }
            // Operating mode and microwave interface are reset regardless of either flag.
            ap.wOpeMode	        = apDefault.wOpeMode;        /* 動作モード */
            ap.wCMPTIF	        = apDefault.wCMPTIF;         /* マイクロ波通信I/F */

            if (AntWithoutBaseFlg != 0)
            {
                // These are the base unit's serial and network settings, kept when
                // AntWithoutBaseFlg is 0.
                ap.wBaudRate232c	= apDefault.wBaudRate232c;      	/* 通信速度 9600/19200/38400/115200 */
                ap.wDataBits232c	= apDefault.wDataBits232c;      	/* data bits  7/8 */
                ap.wStopBits232c	= apDefault.wStopBits232c;      	/* Stop bits 1/2 */
                ap.wParity232c	    = apDefault.wParity232c;        	/* parity flag none,even,odd,mark(1),space(0) */
                ap.wHandshake232c	= apDefault.wHandshake232c;     	/* handshake 0:0ff 2:rts cts */
                ap.wStationNo	    = apDefault.wStationNo;         	/* 通信局番 */
                ap.wBaudRate422	    = apDefault.wBaudRate422;       	/* 通信速度 9600/19200/38400/115200 */
                ap.wDataBits422	    = apDefault.wDataBits422;       	/* data bits  7/8 */
                ap.wStopBits422	    = apDefault.wStopBits422;       	/* Stop bits 1/2 */
                ap.wParity422	    = apDefault.wParity422;         	/* parity flag none,even,odd,mark(1),space(0) */
                ap.wWires422	    = apDefault.wWires422;          	/* 422 ::= two wire 0 / 4 wire 1 */
                ap.wTR422 	        = apDefault.wTR422;             	/* 422 ::= ターミナゼーション OFF 0 / ON 1 */
                ap.wbIPv4Enable     = apDefault.wbIPv4Enable;        	/* 有効／無効 */
                ap.wIPv4Address     = apDefault.wIPv4Address;		/* IPｱﾄﾞﾚｽ */
                ap.wIPv4Subnet	    = apDefault.wIPv4Subnet;		/* ｻﾌﾞﾈｯﾄﾏｽｸ */
                ap.wIPv4DefaultGateWay = apDefault.wIPv4DefaultGateWay;		/* ﾃﾞﾌｫﾙﾄｹﾞｰﾄｳｪｲ */
                ap.wbIPv6Enable	    = apDefault.wbIPv6Enable;        	/* 有効／無効 IPv6 ver */
                ap.wbIPv6RAEnable	= apDefault.wbIPv6RAEnable;    	/* RA有効／無効 */
                ap.wIPv6Address	    = apDefault.wIPv6Address;			/* IPｱﾄﾞﾚｽ IPv6 ver */
                ap.wIPv6PrefixLength= apDefault.wIPv6PrefixLength;	/* Prefix長 */
                ap.wIPv6DefaultGateway = apDefault.wIPv6DefaultGateway;		/* ﾃﾞﾌｫﾙﾄｹﾞｰﾄｳｪｲ */
                ap.wbIPPort2020	    = apDefault.wbIPPort2020;      	/* 有効／無効 */
                ap.wbIPPort2021	    = apDefault.wbIPPort2021;      	/* 有効／無効 */
            }

            // Antenna 0 selection and its external power choice are reset regardless of either
            // flag. The serial details in the next block depend on the flag.
            ap.wAnt0	        = apDefault.wAnt0;           /* アンテナ0 */
            ap.wbExtPwAnt0	    = apDefault.wbExtPwAnt0;     /* バッテリー給電する／しない */

            if (AntWithoutBaseFlg != 0)
            {
                ap.wBaudRateAnt0    = apDefault.wBaudRateAnt0;   	/* Ant0通信速度 9600/19200/38400/115200 */
                ap.wDataBitsAnt0	= apDefault.wDataBitsAnt0;  	/* Ant0data bits  7/8 */
                ap.wStopBitsAnt0	= apDefault.wStopBitsAnt0;  	/* Ant0Stop bits 1/2 */
                ap.wParityAnt0	    = apDefault.wParityAnt0;    	/* Ant0parity flag none,even,odd,mark(1),space(0) */
                ap.wStationAnt0	    = apDefault.wStationAnt0;   	/* Ant0通信局番 */
                ap.wWires422Ant0	= apDefault.wWires422Ant0;  	/* Ant0422 ::= two wire 0 / 4 wire 1 */
                ap.wTRAnt0	        = apDefault.wTRAnt0;        	/* Ant0422 ::= ターミナゼーション OFF 0 / ON 1 */
                ap.wResMethAnt0	    = apDefault.wResMethAnt0;    	/* Ant0応答方式 0=ACK有 1=ACK無 2=Log有 3=Log無 */
            }

            // The UHF method for each antenna is reset regardless of either flag, between the
            // flagged serial blocks.
            ap.wAnt0UHFDCommDIF	= apDefault.wAnt0UHFDCommDIF;		/* アンテナ0UHFD通信通信方式 */
            ap.wAnt1	        = apDefault.wAnt1;           /* アンテナ1 */
            ap.wbExtPwAnt1	    = apDefault.wbExtPwAnt1;     /* バッテリー給電する／しない */

            if (AntWithoutBaseFlg != 0)
            {
                ap.wBaudRateAnt1    = apDefault.wBaudRateAnt1;   	/* Ant1通信速度 9600/19200/38400/115200 */
                ap.wDataBitsAnt1	= apDefault.wDataBitsAnt1;  	/* Ant1data bits  7/8 */
                ap.wStopBitsAnt1	= apDefault.wStopBitsAnt1;  	/* Ant1Stop bits 1/2 */
                ap.wParityAnt1	    = apDefault.wParityAnt1;    	/* Ant1parity flag none,even,odd,mark(1),space(0) */
                ap.wStationAnt1	    = apDefault.wStationAnt1;   	/* Ant1通信局番 */
                ap.wWires422Ant1	= apDefault.wWires422Ant1;  	/* Ant1422 ::= two wire 0 / 4 wire 1 */
                ap.wTRAnt1	        = apDefault.wTRAnt1;        	/* Ant1422 ::= ターミナゼーション OFF 0 / ON 1 */
                ap.wResMethAnt1	    = apDefault.wResMethAnt1;    	/* Ant1応答方式 0=ACK有 1=ACK無 2=Log有 3=Log無 */
            }

            ap.wAnt1UHFDCommDIF	= apDefault.wAnt1UHFDCommDIF;		/* アンテナ1UHFD通信通信方式 */
            // Both antenna modes and the communication and response methods are reset regardless
            // of either flag.
            ap.wAnt0Mode	    = apDefault.wAnt0Mode;       /* アンテナ0タグ制御モード */
            ap.wAnt1Mode	    = apDefault.wAnt1Mode;       /* アンテナ1タグ書込みモード */
            ap.wComMeth	        = apDefault.wComMeth;        /* 通信方式 */
            ap.wRespMeth	    = apDefault.wRespMeth;       /* 応答方式 */

            if (AntWithoutBaseFlg != 0)
            {
                // Distribution addresses and speeds, command timeout, trigger and RUN activity,
                // log saving and the password flag are reset only with a nonzero
                // AntWithoutBaseFlg.
                ap.wAnt0Addr	    = apDefault.wAnt0Addr;       /* Ant0分散先_一次局_アドレス */
                ap.wAnt0OffAddr	    = apDefault.wAnt0OffAddr;    /* Ant0分散先_一次局折返アドレス */
                ap.wAnt0Speed	    = apDefault.wAnt0Speed;      /* Ant0分散先_一次局通信速度 */
                ap.wAnt1Addr	    = apDefault.wAnt1Addr;       /* Ant1分散先_一次局_アドレス */
                ap.wAnt1OffAddr	    = apDefault.wAnt1OffAddr;    /* Ant1分散先_一次局折返アドレス */
                ap.wAnt1Speed	    = apDefault.wAnt1Speed;      /* Ant1分散先_一次局通信速度 */
                ap.wCommandByteTimeout = apDefault.wCommandByteTimeout; /* コマンド全体タイムアウト */
                ap.wbTrg0Active	    = apDefault.wbTrg0Active;    /* Trig0_F_Zアクティブ/インアクティブ */
                ap.wbTrg1Active	    = apDefault.wbTrg1Active;    /* Trig1アクティブ/インアクティブ */
                ap.wbRunActive	    = apDefault.wbRunActive;     /* RUNアクティブ/インアクティブ */
                ap.wbNotifyLogSave	= apDefault.wbNotifyLogSave; /* 通知ログ保存する/しない */
                ap.wbWarningLogSave	= apDefault.wbWarningLogSave;/* 注意ログ保存する/しない */
                ap.wbErrorLogSave	= apDefault.wbErrorLogSave;  /* エラーログ保存する/しない */
                ap.wbPasswordEnabled	= apDefault.wbPasswordEnabled;  /* パスワード確定部分有効フラグ */
            }
        }

        //AppInfoの内容のチェックを行う
        public static void CkConnectPm(ref AppInfo appif)
        {
            // Checks the host-side connection fields of appif in place and replaces each
            // out-of-range value with the default from this fresh AppInfo. Fields that already
            // pass are left as they are, and base-unit and antenna settings are not examined.
            AppInfo apDefault = new AppInfo();
            //変更値念のため

			if (((int)appif.AutoConnect < 0) || ((int)appif.AutoConnect > 5))
			{
				// AutoConnect and LastConnect accept underlying values 0 to 5 only. A stored 7 or
				// -1 is replaced with the default.
				appif.AutoConnect = apDefault.AutoConnect;
			}
			if (((int)appif.LastConnect < 0) || ((int)appif.LastConnect > 5))
			{
				appif.LastConnect = apDefault.LastConnect;
			}
            // Only seven or eight data bits pass, on both serial ports.
            if ((appif.DataBits232c != EmDataBits.DataBits7) && (appif.DataBits232c != EmDataBits.DataBits8))
            {
                appif.DataBits232c = apDefault.DataBits232c;      //Databits7/8=8
            }
            // Only None, Even and Odd pass, so Mark and Space are reset to the default as well.
            if ((appif.Parity232c != System.IO.Ports.Parity.None) &&
                (appif.Parity232c != System.IO.Ports.Parity.Even) &&
                (appif.Parity232c != System.IO.Ports.Parity.Odd))
            {
                appif.Parity232c = apDefault.Parity232c;          //Parity NONE
            }
            // Only one or two stop bits pass; None and OnePointFive are reset.
            if ((appif.StopBits232c != System.IO.Ports.StopBits.One) &&
                (appif.StopBits232c != System.IO.Ports.StopBits.Two))
            {
                appif.StopBits232c = apDefault.StopBits232c;       //1
            }
            // The baud rate must fall between 9600 and 921600 inclusive, so a stored 4800 is
            // reset.
            if (((int)appif.BaudRate232c < 9600) ||
                ((int)appif.BaudRate232c > 921600))
            {
                appif.BaudRate232c = apDefault.BaudRate232c;
            }
            // Only no handshake or RTS/CTS passes; XOnXOff and the combined mode are reset.
            if ((appif.handshake232c != System.IO.Ports.Handshake.None) &&
                (appif.handshake232c != System.IO.Ports.Handshake.RequestToSend))
            {
                appif.handshake232c = apDefault.handshake232c;    //HandShake Off
            }

            if ((appif.DataBits422 != EmDataBits.DataBits7) && (appif.DataBits422 != EmDataBits.DataBits8))
            {
                appif.DataBits422 = apDefault.DataBits422;        //Databits7/8=8
            }
            if ((appif.Parity422 != System.IO.Ports.Parity.None) &&
                (appif.Parity422 != System.IO.Ports.Parity.Even) &&
                (appif.Parity422 != System.IO.Ports.Parity.Odd))
            {
                appif.Parity422 = apDefault.Parity422;            //Parity NONE
            }
            if ((appif.StopBits422 != System.IO.Ports.StopBits.One) &&
                (appif.StopBits422 != System.IO.Ports.StopBits.Two))
            {
                appif.StopBits422 = apDefault.StopBits422;	    //1
            }
            // The RS-422 station must be 0 to 15, one hex digit; 16 is reset.
            if ((appif.Station422 < 0) ||
                (appif.Station422 > 15))
            {
                appif.Station422 = apDefault.Station422;	        //0
            }
            if (((int)appif.BaudRate422 < 9600) ||
                ((int)appif.BaudRate422 > 921600))
            {
                appif.BaudRate422 = apDefault.BaudRate422;
            }
            if ((appif.handshake422 != System.IO.Ports.Handshake.None) &&
                (appif.handshake422 != System.IO.Ports.Handshake.RequestToSend))
            {
                appif.handshake422 = apDefault.handshake422;      //HandShake Off
            }

            // Wiring and termination each accept only their two enum values.
            if ((appif.Wires422 != Em422Wires.TwoWire) && (appif.Wires422 != Em422Wires.FourWire))
            {
                appif.Wires422 = apDefault.Wires422;              //422 ::= two wire 0 / 4 wire 1
            }
            if ((appif.TR422 != EmTerminationResistance.NotTerminated) && (appif.TR422 != EmTerminationResistance.Terminated))
            {
                appif.TR422 = apDefault.TR422;                    //422 ::= ターミナゼーション OFF 0 / ON 1
            }
            // Both IP ports accept only the 2020 and 2021 choices, and anything else takes the
            // default.
            if ((appif.IPv4Port != EmEthernetPort.Port2020) && (appif.IPv4Port != EmEthernetPort.Port2021))
            {
                appif.IPv4Port = apDefault.IPv4Port;              //ﾎﾟｰﾄ番号２０２０／２０２１
            }
            if ((appif.IPv6Port != EmEthernetPort.Port2020) && (appif.IPv6Port != EmEthernetPort.Port2021))
            {
                appif.IPv6Port = apDefault.IPv6Port;              //ﾎﾟｰﾄ番号２０２０／２０２１
            }

        }
    }
}
