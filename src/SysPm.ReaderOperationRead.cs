/*
 * Reads antenna-station settings over the controller link and copies the decoded values into
 * fields of rap. Both methods wrap a '::'-addressed request and its checksum inside a
 * 'PCcccc0SCRW' frame. The frame carries the port, a four-digit hex message number and a
 * four-digit hex length, and is sent with Communication.Comm_InternalCommandSet followed by
 * Comm_Access_Contoroller. The first reply line must echo the address followed by '$' and its
 * checksum; if that acknowledge arrives without data, a '?71' request is sent and the data is
 * taken from that reply. RDWT_OperationSettings_ReadBlock2 polls for further reply parts and
 * decodes nine byte pairs into model-dependent flags and a power level, while ReadSettingBasic
 * runs between 'SMRW0' and 'SMRW1' commands and decodes twelve pairs into a mode, a time and two
 * counts. Both return false on any exception, keeping whatever rap fields were already written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using DS60MUComm;

namespace DS60MUApp
{
    internal partial class SysPm
    {
        /// <summary>
        /// Sends message 200 for antennaPort, gathers reply lines by polling, and decodes nine hex
        /// byte pairs into rap fields chosen by GlobalVariables.Global_SelectedModelName. Returns
        /// true once the acknowledge matched and the data was split, even for a model name that
        /// matches neither branch. Returns false when no reply carried data, when the first line
        /// was not the acknowledge, or when any step threw.
        /// </summary>
        public static async Task<bool> RDWT_OperationSettings_ReadBlock2(int antennaPort)
        {
            // The same encoding is used to build requests and to read replies; every character
            // sent here is ASCII, so each one becomes a single byte.
            var enc = Encoding.GetEncoding("shift_jis");
            var bReturn = true;
            var nCmdMsg = 200;         //設定情報のコマンドメッセージを指定
            var stationAntNum = 0;     //ステーションアンテナ1のポート
            // Ports other than 0 and 1 keep station number 0, so the request is still sent, with
            // '0' as the station digit.
            if (antennaPort == 0) stationAntNum = rap.wStationAnt0;
            else if (antennaPort == 1) stationAntNum = rap.wStationAnt1;
            try
            {
                // For port 0 this starts 'PCcccc0SCRW000C8': the port is written in decimal and
                // 200 becomes '00C8'.
                var SendCmd = "PCcccc0SCRW" + antennaPort + nCmdMsg.ToString("X4");
                // For station 1 this is '::10?D2*2000000009H', 19 characters before the checksum
                // and CR. The station is unpadded uppercase hex, so values from 16 up take two
                // characters and move every later column of the address.
                var stralign = "::" + stationAntNum.ToString("X") + "0?D2*2000000009H";

                //CR付ける前にチェックサムを算出する
                string str = Communication.CalculateSumCheck(stralign, 3, stralign.Length);
                stralign += str + "\r";
                // The length is taken after the checksum and CR are appended, so it counts the
                // whole inner request, e.g. 19 plus the checksum length plus 1 for station 1.
                SendCmd += stralign.Length.ToString("X4");
                SendCmd += stralign;
                // The outer frame closes with the fixed text 'CKSU' and a CR; only the inner
                // request carries a computed checksum.
                SendCmd += "CKSU" + "\r";

                var SendCommand2 = enc.GetBytes(SendCmd);
                // The length passed is the string's character count, which equals the byte count
                // only because all characters are single-byte ASCII.
                Communication.Comm_InternalCommandSet(SendCommand2, SendCmd.Length);
                var ResponseCommand = await Communication.Comm_Access_Contoroller(SendCommand2, 3000, false);
                var responseCmd = enc.GetString(ResponseCommand);
                string returncmd = "";
                bool bNak = false;
                var count = 0;
                var odrstatus = 0;
                // Each pass handles one reply and then requests the next part. A reply of 16
                // characters or fewer has no room for the status in columns 13 to 16 and ends the
                // loop. A NAK marker or the end of the 51st pass also ends it.
                while (responseCmd.Length > 16)
                {
                    string header = responseCmd.Substring(11, 2);
                    // Columns 13 to 16 hold a hex status; a value above 0 means this reply carries
                    // lines to collect, while 0 skips collection but still polls again.
                    odrstatus = System.Convert.ToInt32(responseCmd.Substring(13, 4), 16);
                    if (odrstatus > 0)
                    {
                        // Drops the 17-character header and the last 5 characters, one trailing
                        // character fewer than the '?71' path strips.
                        responseCmd = responseCmd.Substring(17, responseCmd.Length - 5 - 17);
                        int j = 0;
                        // Split keeps empty pieces and each piece is re-terminated with CR, so
                        // returncmd can hold empty lines; they are removed when it is split again
                        // after the loop.
                        foreach (var tmpstr in responseCmd.Split(new char[] { '\r' }))
                        {
                            j++;
                            returncmd += tmpstr + "\r";
                            // Column 4 is tested only on lines longer than five characters. With
                            // station 1 the acknowledge reads '::10$', so column 4 is where '$'
                            // stands, and '%' or '#' there is treated as a NAK.
                            if (tmpstr.Length > 5)
                            {
                                if (tmpstr.Substring(4, 1) == "%" || tmpstr.Substring(4, 1) == "#")
                                {
                                    bNak = true;
                                }
                            }
                        }
                    }

                    // The counter bounds polling: after 51 passes bNak is forced on so the loop
                    // exits even if replies keep arriving. Lines already collected are still
                    // decoded below.
                    count++;
                    if (count > 50) { bNak = true; }
                    if (bNak == true) break;
                    // Follow-up polls reuse the port and message number but carry no inner
                    // request, length field or 'CKSU' trailer.
                    SendCmd = "PCbbbb0SCRW" + antennaPort + nCmdMsg.ToString("X4") + "0000ssss" + "\r"; //指定位置から読み出し
                    var SendCommand2SC = enc.GetBytes(SendCmd);
                    // odrstatus is reused for the byte count here; the next pass overwrites it
                    // from the new reply before it is tested.
                    odrstatus = SendCmd.Length;
                    Communication.Comm_InternalCommandSet(SendCommand2SC, odrstatus);
                    ResponseCommand = await Communication.Comm_Access_Contoroller(SendCommand2SC, 3000, false);
                    responseCmd = enc.GetString(ResponseCommand);
                }

                // returncmd stays empty when no reply had a positive status, and the method then
                // returns false.
                if (returncmd.Length > 0)
                {
                    var command4 = returncmd;
                    // Splitting with RemoveEmptyEntries drops the empty pieces added during
                    // polling, so index 0 is the first real line.
                    var responselist4 = command4.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    // The expected acknowledge is the request address followed by '$' and the
                    // checksum of that text, e.g. '::10$' plus its checksum for station 1.
                    var start = "::" + stationAntNum.ToString("X") + "0$";
                    start += Communication.CalculateSumCheck(start, 3, start.Length);
                    // Only an exact match counts as the acknowledge; the data then sits in the
                    // second line at columns 19 to 36.
                    if (responselist4[0] == start && responselist4.Length > 1)
                    {
                        command4 = responselist4[1].Substring(19, 18);
                    }
                    else if (responselist4[0] == start && responselist4.Length == 1)
                    {
                        // When the acknowledge arrived alone, a separate '?71' request fetches the
                        // data, using the same '0' after the station digit as the first request.
                        var SendCmd2 = "PCcccc0SCRW" + antennaPort + nCmdMsg.ToString("X4");
                        var cmdstr6 = "::" + stationAntNum.ToString("X") + "0?71";
                        string cmdstr = Communication.CalculateSumCheck(cmdstr6, 3, cmdstr6.Length);

                        cmdstr6 += cmdstr + "\r";
                        SendCmd2 += cmdstr6.Length.ToString("X4");
                        SendCmd2 += cmdstr6;
                        SendCmd2 += "CKSU" + "\r";

                        var SendCommand3 = enc.GetBytes(SendCmd2);
                        Communication.Comm_InternalCommandSet(SendCommand3, SendCmd2.Length);
                        var p = await Communication.Comm_Access_Contoroller(SendCommand3, 3000, false);
                        var responseCmd2 = enc.GetString(p);
                        // Strips the 17-character header and 6 trailing characters before
                        // splitting the reply into lines.
                        responseCmd2 = responseCmd2.Substring(17, responseCmd2.Length - 18 - 5);
                        var commandSC = responseCmd2.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                        // Here the data is in the first line of the '?71' reply, at the same
                        // columns 19 to 36.
                        command4 = commandSC[0].Substring(19, 18);
                    }
                    else
                    {
                        // A first line that is not the acknowledge ends the method before any rap
                        // field is touched.
                        return false;
                    }

                    //吐き出されたデータを切り分ける
                    var stack4 = new Stack<string>();  //スタック
                    // Pushes the 18 characters as nine two-character pairs, so pops return them
                    // from the last pair to the first.
                    for (int i = 0; i < 18; i += 2)
                    {
                        stack4.Push(command4[i].ToString() + command4[i + 1].ToString());
                    }

                    string wSTATION_ANT_SET_DATA1 = "";
                    string w4STATION_ANT_SET_DATA2 = "";
                    string w4STATION_ANT_SET_DATA3 = "";
                    string wSTATION_ANT_SET_DATA4 = "";
                    string wSTATION_ANT_SET_DATA5 = "";
                    string wSTATION_ANT_SET_DATA6 = "";
                    string wSTATION_ANT_SET_DATA7 = "";
                    string wSTATION_ANT_SET_DATA8 = "";

                    // Pop order maps pairs by position: DATA1 is characters 16-17, characters
                    // 14-15 are skipped, DATA3 is 12-13, DATA2 is 10-11, and DATA8 down to DATA4
                    // take 8-9 back to 0-1. For example '01010100000000000A' gives DATA4, DATA5
                    // and DATA6 '01', DATA7, DATA8, DATA2 and DATA3 '00', and DATA1 '0A'.
                    wSTATION_ANT_SET_DATA1 = stack4.Pop();
                    stack4.Pop();
                    w4STATION_ANT_SET_DATA3 = stack4.Pop();
                    w4STATION_ANT_SET_DATA2 = stack4.Pop();
                    wSTATION_ANT_SET_DATA8 = stack4.Pop();
                    wSTATION_ANT_SET_DATA7 = stack4.Pop();
                    wSTATION_ANT_SET_DATA6 = stack4.Pop();
                    wSTATION_ANT_SET_DATA5 = stack4.Pop();
                    wSTATION_ANT_SET_DATA4 = stack4.Pop();
                    // The model name selects which rap fields receive the pairs; any other name
                    // decodes nothing here and the method still returns true.
                    if (GlobalVariables.Global_SelectedModelName == "DS-10URW")
                    {
                        /*
                        スレーブアンテナ接続状態
                        W9210 : b07 空中線1
                        W9212 : b08 空中線2
                        W9214 : b09 空中線3
                        W9216 : b10 空中線4
                        W9218 : b11 空中線5
                        W9220 : b12 空中線6
                        W9222 : b13 空中線7
                        */
                        switch (wSTATION_ANT_SET_DATA4)   // ワード４
                        {
                            // Each connection pair sets its flag only for exactly '00' or '01';
                            // any other value leaves the earlier flag in rap unchanged. With the
                            // sample data above, rw9210, rw9212 and rw9214 become true and the
                            // rest false.
                            case "00":
                                rap.rw9210 = false;
                                break;
                            case "01":
                                rap.rw9210 = true;
                                break;
                        }
                        switch (wSTATION_ANT_SET_DATA5)   // ワード５ 
                        {
                            case "00":
                                rap.rw9212 = false;
                                break;
                            case "01":
                                rap.rw9212 = true;
                                break;
                        }
                        switch (wSTATION_ANT_SET_DATA6)   // ワード６ 
                        {
                            case "00":
                                rap.rw9214 = false;
                                break;
                            case "01":
                                rap.rw9214 = true;
                                break;
                        }
                        switch (wSTATION_ANT_SET_DATA7)   // ワード７ 
                        {
                            case "00":
                                rap.rw9216 = false;
                                break;
                            case "01":
                                rap.rw9216 = true;
                                break;
                        }
                        switch (wSTATION_ANT_SET_DATA8)   // ワード８ 
                        {
                            case "00":
                                rap.rw9218 = false;
                                break;
                            case "01":
                                rap.rw9218 = true;
                                break;
                        }
                        // DATA2 and DATA3, taken from characters 10-13, feed the last two flags,
                        // rw9220 and rw9222.
                        switch (w4STATION_ANT_SET_DATA2)   // ワード９ 
                        {
                            case "00":
                                rap.rw9220 = false;
                                break;
                            case "01":
                                rap.rw9220 = true;
                                break;
                        }
                        switch (w4STATION_ANT_SET_DATA3)   // ワード１０
                        {
                            case "00":
                                rap.rw9222 = false;
                                break;
                            case "01":
                                rap.rw9222 = true;
                                break;
                        }
                        /*
                         DSP-2020APへの出力電力大きさ
                        W924A : 下4ビット（10進数値）
                        W924A : 上4ビット無し
                        */
                        if (wSTATION_ANT_SET_DATA1 != null)
                        {
                            if (wSTATION_ANT_SET_DATA1.Length == 2)
                            {
                                // The outer switch on the second character only narrows the match,
                                // and the inner switch needs the full pair. For this model only
                                // '00' to '0E' set rwdBm10, as 24 minus the low digit, so the
                                // range is 10 to 24. For example '0A' gives 14, while '0F' or '1A'
                                // leave rwdBm10 unchanged.
                                switch (wSTATION_ANT_SET_DATA1[1])
                                {
                                    case '0':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "00": rap.rwdBm10 = 24; break;
                                        }
                                        break;
                                    case '1':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "01": rap.rwdBm10 = 23; break;
                                        }
                                        break;
                                    case '2':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "02": rap.rwdBm10 = 22; break;
                                        }
                                        break;
                                    case '3':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "03": rap.rwdBm10 = 21; break;
                                        }
                                        break;
                                    case '4':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "04": rap.rwdBm10 = 20; break;
                                        }
                                        break;
                                    case '5':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "05": rap.rwdBm10 = 19; break;
                                        }
                                        break;
                                    case '6':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "06": rap.rwdBm10 = 18; break;
                                        }
                                        break;
                                    case '7':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "07": rap.rwdBm10 = 17; break;
                                        }
                                        break;
                                    case '8':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "08": rap.rwdBm10 = 16; break;
                                        }
                                        break;
                                    case '9':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "09": rap.rwdBm10 = 15; break;
                                        }
                                        break;
                                    case 'A':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "0A": rap.rwdBm10 = 14; break;
                                        }
                                        break;
                                    case 'B':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "0B": rap.rwdBm10 = 13; break;
                                        }
                                        break;
                                    case 'C':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "0C": rap.rwdBm10 = 12; break;
                                        }
                                        break;
                                    case 'D':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "0D": rap.rwdBm10 = 11; break;
                                        }
                                        break;
                                    case 'E':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "0E": rap.rwdBm10 = 10; break;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    else if (GlobalVariables.Global_SelectedModelName == "DS-20URW")
                    {
                        /*
                        スレーブアンテナ接続状態
                        W9210 : b07 空中線1
                        W9211 : b07 空中線2
                        */

                        switch (wSTATION_ANT_SET_DATA4)   // ワード４
                        {
                            // For DS-20URW only DATA4 to DATA7 are used, setting rw916, rw918,
                            // rw919 and rw920 by the same '00' or '01' rule; DATA2, DATA3 and
                            // DATA8 are not read.
                            case "00":
                                rap.rw916 = false;
                                break;
                            case "01":
                                rap.rw916 = true;
                                break;
                        }
                        switch (wSTATION_ANT_SET_DATA5)   // ワード５
                        {
                            case "00":
                                rap.rw918 = false;
                                break;
                            case "01":
                                rap.rw918 = true;
                                break;
                        }
                        switch (wSTATION_ANT_SET_DATA6)   // ワード６
                        {
                            case "00":
                                rap.rw919 = false;
                                break;
                            case "01":
                                rap.rw919 = true;
                                break;
                        }
                        switch (wSTATION_ANT_SET_DATA7)   // ワード７
                        {
                            case "00":
                                rap.rw920 = false;
                                break;
                            case "01":
                                rap.rw920 = true;
                                break;
                        }
                        /*
                        DSP-2020APへの出力電力大きさ
                        W9249 : 上4ビット 
                        W924A : 下4ビット
                        */
                        if (wSTATION_ANT_SET_DATA1 != null)
                        {
                            if (wSTATION_ANT_SET_DATA1.Length == 2)
                            {
                                // For DS-20URW the high digit selects the range. "0X" gives 30
                                // minus X for X from 0 to F, and "1X" gives 14 minus X for X from
                                // 0 to 4. For example, "0F" gives 15, "12" gives 12, and "15"
                                // leaves rwdBm20 unchanged.
                                switch (wSTATION_ANT_SET_DATA1[1])
                                {
                                    case '0':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "00": rap.rwdBm20 = 30; break;
                                            // The '1X' entries continue the scale below the '0X'
                                            // entries without a gap: '0F' gives 15 and '10' gives
                                            // 14.
                                            case "10": rap.rwdBm20 = 14; break;
                                        }
                                        break;
                                    case '1':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "01": rap.rwdBm20 = 29; break;
                                            case "11": rap.rwdBm20 = 13; break;
                                        }
                                        break;
                                    case '2':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "02": rap.rwdBm20 = 28; break;
                                            case "12": rap.rwdBm20 = 12; break;
                                        }
                                        break;
                                    case '3':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "03": rap.rwdBm20 = 27; break;
                                            case "13": rap.rwdBm20 = 11; break;
                                        }
                                        break;
                                    case '4':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "04": rap.rwdBm20 = 26; break;
                                            case "14": rap.rwdBm20 = 10; break;
                                        }
                                        break;
                                    case '5':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "05": rap.rwdBm20 = 25; break;
                                        }
                                        break;
                                    case '6':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "06": rap.rwdBm20 = 24; break;
                                        }
                                        break;
                                    case '7':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "07": rap.rwdBm20 = 23; break;
                                        }
                                        break;
                                    case '8':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "08": rap.rwdBm20 = 22; break;
                                        }
                                        break;
                                    case '9':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "09": rap.rwdBm20 = 21; break;
                                        }
                                        break;
                                    case 'A':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "0A": rap.rwdBm20 = 20; break;
                                        }
                                        break;
                                    case 'B':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "0B": rap.rwdBm20 = 19; break;
                                        }
                                        break;
                                    case 'C':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "0C": rap.rwdBm20 = 18; break;
                                        }
                                        break;
                                    case 'D':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "0D": rap.rwdBm20 = 17; break;
                                        }
                                        break;
                                    case 'E':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "0E": rap.rwdBm20 = 16; break;
                                        }
                                        break;
                                    case 'F':
                                        switch (wSTATION_ANT_SET_DATA1)
                                        {
                                            case "0F": rap.rwdBm20 = 15; break;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    // The collected text is cleared after decoding, and bReturn keeps its initial
                    // true.
                    returncmd = null;
                }
                else
                {
                    // No reply carried data, so nothing is decoded and the result is false.
                    bReturn = false;
                }
            }
            catch (Exception)
            {
                // Any parse or index failure, such as a short line for Substring or a "?71" reply
                // without a data line, ends here as false, and rap may already be partly updated.
                bReturn = false;
            }

            return bReturn;
        }
        /// <summary>
        /// Reads message 500 ('01F4' in the frame) for antennaPort between an 'SMRW0' and an
        /// 'SMRW1' command and decodes twelve byte pairs into rwOM, rwOV, rwOSD and rwRC on rap.
        /// Returns false if either SMRW exchange got no reply, the acknowledge did not match, or
        /// anything threw.
        /// </summary>
        public static async Task<bool> ReadSettingBasic(int antennaPort)
        {
            var enc = Encoding.GetEncoding("shift_jis");
            var bReturn = true;
            var nCmdMsg = 500;         //アプリケーション設定情報のコマンドメッセージを指定
            // Stays true from sending SMRW0 until just before SMRW1 is sent, so the catch block
            // calls RDWT_Control_Continue only for failures in that window.
            var bSmrOpen = false;
            var stationAntNum = 0;     //ステーションアンテナ1のポート
            // As in the other method, ports other than 0 and 1 keep station number 0.
            if (antennaPort == 0) stationAntNum = rap.wStationAnt0;
            else if (antennaPort == 1) stationAntNum = rap.wStationAnt1;
            try
            {
                //アンテナ口振り電力ユニット空中線出力異常確認
                var cmdstr = "PCcccc0SMRW0";
                cmdstr += "CKSU" + "\r";

                var SendCommand7SMR = enc.GetBytes(cmdstr);
                Communication.Comm_InternalCommandSet(SendCommand7SMR, cmdstr.Length);
                // The flag is set before the await, so an exception during this first exchange
                // also leads to RDWT_Control_Continue.
                bSmrOpen = true;
                var p3 = await Communication.Comm_Access_Contoroller(SendCommand7SMR, 3000, false);
                // Only a reply of exactly one zero byte counts here; the result becomes false, but
                // the read still goes on and can update rap.
                if (p3[0] == 0 && p3.Length == 1) { bReturn = false; }    // レスポンスなし（NG）の場合は、NG判定

                //動的振幅回復設定情報外部信号入力
                string cmdstr4 = "PCcccc0SCRW" + antennaPort + nCmdMsg.ToString("X4");
                // Unlike RDWT_OperationSettings_ReadBlock2, the second address character here is the port in hex, not a
                // fixed "0". The acknowledge check on line 526 must use the same form.
                var cmdstr7 = "::" + stationAntNum.ToString("X") + antennaPort.ToString("X") + "?D2*3000000100H";
                string cmdstr2 = Communication.CalculateSumCheck(cmdstr7, 3, cmdstr7.Length);

                cmdstr7 += cmdstr2 + "\r";
                // The length is taken after the checksum and CR are appended, so it counts the
                // whole inner request.
                cmdstr4 += cmdstr7.Length.ToString("X4");
                cmdstr4 += cmdstr7;
                cmdstr4 += "CKSU" + "\r";
                var SendCommand6 = enc.GetBytes(cmdstr4);
                Communication.Comm_InternalCommandSet(SendCommand6, cmdstr4.Length);
                var p = await Communication.Comm_Access_Contoroller(SendCommand6, 3000, false);
                var recmd = enc.GetString(p);

                string head2 = recmd.Substring(11, 2);
                // Strips the 17-character header and 6 trailing characters. This method sends a
                // single request and does not poll.
                recmd = recmd.Substring(17, recmd.Length - 18 - 5);
                // Empty pieces are dropped so commandSC[0] is the first reply line. There is no
                // status check, so a reply shorter than 23 characters makes the Substring above
                // throw, and the method returns false from the catch block.
                var commandSC = recmd.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                // The expected acknowledge uses the port in hex after the station digit, matching
                // the address of the request.
                var start = "::" + stationAntNum.ToString("X") + antennaPort.ToString("X") + "$";
                start += Communication.CalculateSumCheck(start, 3, start.Length);
                // The data is the 24 characters from column 19 of the second line, which is twelve
                // byte pairs.
                if (commandSC[0] == start && commandSC.Length > 1)
                {
                    recmd = commandSC[1].Substring(19, 24);
                }
                else if (commandSC[0] == start && commandSC.Length == 1)
                {
                    // When only the acknowledge arrived, a '?71' request fetches the data, and it
                    // is taken from the first line of that reply.
                    var SendCmd2 = "PCcccc0SCRW" + antennaPort + nCmdMsg.ToString("X4");
                    var cmdstr6 = "::" + stationAntNum.ToString("X") + antennaPort + "?71";
                    string sum6 = Communication.CalculateSumCheck(cmdstr6, 3, cmdstr6.Length);

                    cmdstr6 += sum6 + "\r";
                    SendCmd2 += cmdstr6.Length.ToString("X4");
                    SendCmd2 += cmdstr6;
                    SendCmd2 += "CKSU" + "\r";

                    var SendCommand3 = enc.GetBytes(SendCmd2);
                    Communication.Comm_InternalCommandSet(SendCommand3, SendCmd2.Length);
                    var p2 = await Communication.Comm_Access_Contoroller(SendCommand3, 3000, false);
                    var recmd2 = enc.GetString(p2);
                    head2 = recmd2.Substring(11, 2);
                    recmd2 = recmd2.Substring(17, recmd2.Length - 18 - 5);
                    var commandSC2 = recmd2.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    recmd = commandSC2[0].Substring(19, 24);
                }
                else
                {
                    // An unexpected first line calls RDWT_Control_Continue and returns false
                    // without sending SMRW1 and without changing rap.
                    await RDWT_Control_Continue();
                    return false;
                }

                //吐き出されたデータを切り分ける
                var stack7 = new Stack<string>();  //スタック
                // Twelve pairs are pushed, so pops return pair 11 first and pair 0 last.
                for (int i = 0; i < 24; i += 2)
                {
                    stack7.Push(recmd[i].ToString() + recmd[i + 1].ToString());
                }
                string wSTATION_ANT_SET_DATA17 = "";
                string wSTATION_ANT_SET_DATA27 = "";
                string wSTATION_ANT_SET_DATA37 = "";
                string wSTATION_ANT_SET_DATA47 = "";
                /*  rap.rwOM;       自動瞬断時の送信モード  時指定送信 周期型 切替 */
                /*  rap.rwOV;       瞬断時間            ：１－１００ｍｓ           */
                /*  rap.rwOSD;      空中線出力継続稼働指定：１－１０００１２０秒   */
                /*  rap.rwRC;       出力ドロップ回数指定数：１－１００回           */

                wSTATION_ANT_SET_DATA47 = stack7.Pop() + stack7.Pop(); // 出力ドロップ回数指定数
                // Pops join pairs in reverse order, so multi-byte fields are stored low byte
                // first. DATA47 above turns characters 20-23 '0A00' into '000A', which is 10, and
                // DATA37 is built the same way from characters 16-19.
                wSTATION_ANT_SET_DATA37 = stack7.Pop() + stack7.Pop();    // 空中線出力継続稼働指定
                // Takes four pairs from characters 8-15, so '64000000' becomes '00000064', which
                // is 100.
                wSTATION_ANT_SET_DATA27 = stack7.Pop() + stack7.Pop() + stack7.Pop() + stack7.Pop();    // 瞬断時間
                // Pairs 3, 2 and 1 (characters 2-7) are discarded, leaving pair 0, the first two
                // characters, as the mode.
                stack7.Pop(); stack7.Pop(); stack7.Pop();
                wSTATION_ANT_SET_DATA17 = stack7.Pop();    //自動瞬断時の送信モード
                // Only '00' and '01' change rwOM; any other mode value keeps the previous one.
                switch (wSTATION_ANT_SET_DATA17)
                {
                    case "00":
                        rap.rwOM = EmOM.Time;
                        break;
                    case "01":
                        rap.rwOM = EmOM.Cycle;
                        break;
                    default:
                        break;
                }
                // Eight hex digits always fit a UInt32, and four hex digits fit an Int32 as a
                // positive value. These conversions can fail only on non-hex characters, and then
                // rwOM may already be set while the method returns false.
                rap.rwOV = System.Convert.ToUInt32(wSTATION_ANT_SET_DATA27, 16);  //瞬断時間
                rap.rwOSD = System.Convert.ToInt32(wSTATION_ANT_SET_DATA37, 16);  //空中線出力継続稼働指定
                rap.rwRC = System.Convert.ToInt32(wSTATION_ANT_SET_DATA47, 16);   //出力ドロップ回数指定数

                // SMRW1 is sent only after the decoded values are stored, so its outcome affects
                // only the return value.
                cmdstr = "PCcccc0SMRW1";
                cmdstr += "CKSU" + "\r";

                var SendCommand7SMR1 = enc.GetBytes(cmdstr);
                Communication.Comm_InternalCommandSet(SendCommand7SMR1, cmdstr.Length);
                // The flag is cleared before this send, so an exception in the closing exchange
                // does not call RDWT_Control_Continue.
                bSmrOpen = false;
                p3 = await Communication.Comm_Access_Contoroller(SendCommand7SMR1, 3000, false);
                // Same one-zero-byte check as after SMRW0; it only changes the return value.
                if (p3[0] == 0 && p3.Length == 1) { bReturn = false; }    // レスポンスなし（NG）の場合は、NG判定

            }
            catch (Exception)
            {
                bReturn = false;
                // RDWT_Control_Continue is awaited inside the catch block, so an exception from it
                // leaves this method instead of becoming false.
                if (bSmrOpen) await RDWT_Control_Continue();
            }

            return bReturn;

        }
    }

}
