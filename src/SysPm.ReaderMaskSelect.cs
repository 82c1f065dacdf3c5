/*
 * Reads the mask and select settings of one antenna port from a DS-60MU through the controller and
 * stores the decoded fields in the shared rap object. Each method sends the same sequence. First
 * it sends SMRW0, then an SCRW frame wrapping a "?D2*…" query; if the sensor returns only its
 * acknowledgement line, it sends a "?71" query instead. It then decodes a fixed run of hex digit
 * pairs from the reply into rap fields and finishes with SMRW1. A failed acknowledgement check or
 * any exception awaits RDWT_Control_Continue and returns false, and rap may then be partly
 * updated.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using DS60MUComm;

namespace DS60MUApp
{
    partial class SysPm
    {
        /// <summary>
        /// マスク 設定 更新要求 (CS205-206)
        /// </summary>
        /// <param name="antennaPort">アンテナポート番号</param>
        /// <returns>成否</returns>
        public static async Task<bool> GetMaskSetting(int antennaPort)
        {
            // Created before the try block, so if the shift_jis encoding can't be obtained the
            // exception reaches the caller instead of turning into false.
            Encoding sjisEnc = Encoding.GetEncoding("shift_jis");
            bool result = true;
            // Written into each SCRW frame as four hex digits: 500 gives "01F4".
            int stationAntenna = 500;

            // Any port other than the two defined constants leaves to at 0, so the sub-command is
            // addressed with "0".
            int to = 0;
            if (antennaPort == IntDefine.ANT_PORT_0)
            {
                to = rap.wStationAnt0;
            }
            else if (antennaPort == IntDefine.ANT_PORT_1)
            {
                to = rap.wStationAnt1;
            }

            try
            {
                // コントローラに内部処理禁止と再開を要求する
                // Send internal processing inhibition and resumption to the controller
                string InternalCommandForbidSendData = "PCcccc0SMRW0";
                InternalCommandForbidSendData += "CKSU" + "\r";
                byte[] InternalCommandForbidSendDataByte = sjisEnc.GetBytes(InternalCommandForbidSendData);
                // The string length is passed as the byte count. This matches because every
                // character sent here is ASCII, which Shift_JIS encodes in one byte each.
                Communication.Comm_InternalCommandSet(InternalCommandForbidSendDataByte, InternalCommandForbidSendData.Length);
                // Once this call has started, every way out of the try sends either SMRW1 at the
                // end or RDWT_Control_Continue, including when this call itself throws.
                byte[] InternalCommandForbidRecData_ = await Communication.Comm_Access_Contoroller(InternalCommandForbidSendDataByte, 3000, false);

                // 内部処理禁止コマンド結果判定
                // Result judgement of internal processing prohibition command
                if (InternalCommandForbidRecData_[0] == 0 && InternalCommandForbidRecData_.Length == 1)
                {
                    // A reply of a single zero byte marks the SMRW0 request as failed, but the
                    // method keeps going: the query still runs, rap is still updated, and only the
                    // final return value becomes false. Index 0 is read before Length is checked,
                    // so an empty reply throws and ends in the catch.
                    result = false;
                }

                // マスク状態を取得
                string SendCmd;
                string StrCode;
                string StrCodeLen;
                string SubCmd;
                string SendSubCmd;
                string SumCheck;

                {
                    // Frame layout: header, port digit, station value in four hex digits, SubCmd
                    // length in four hex digits, SubCmd itself, then "CKSU" and CR.
                    SendCmd = "PCcccc0SCRW" + antennaPort.ToString();
                    SendCmd += stationAntenna.ToString("X4");
                    // to is formatted as unpadded hex, so to = 26 gives "1A". The sum-check is
                    // computed from position 3 to the end of the sub-command and appended before
                    // the CR.
                    SubCmd = "::" + to.ToString("X") + antennaPort.ToString() + "?D2*4000000100H";
                    SumCheck = Communication.CalculateSumCheck(SubCmd, 3, SubCmd.Length);
                    SubCmd += SumCheck + "\r";

                    // The length counts the sum-check and the trailing CR, in four uppercase hex
                    // digits. A 22-character sub-command gives "0016".
                    StrCodeLen = SubCmd.Length.ToString("X4");
                    SendCmd += StrCodeLen;

                    // ホストからのコマンドを組込む
                    SendCmd += SubCmd;

                    SendCmd += "CKSU" + "\r";

                    byte[] SendCmdByte = sjisEnc.GetBytes(SendCmd);
                    Communication.Comm_InternalCommandSet(SendCmdByte, SendCmd.Length);
                    byte[] RecData_ = await Communication.Comm_Access_Contoroller(SendCmdByte, 3000, false);

                    // 応答データ(全体)の文字列変換
                    StrCode = sjisEnc.GetString(RecData_);

                    // 応答データ(データ部分)を文字変換
                    SendSubCmd = StrCode.Substring(17, StrCode.Length - 18 - 5);   // データ部以外を削除

                    // 応答データ分割
                    string[] resData = SendSubCmd.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    // The exact first line expected back: "::", the station in hex, the port, "$",
                    // and a sum-check built the same way as for the request.
                    string befAnswerMsg = "::" + to.ToString("X") + antennaPort.ToString("X") + "$";
                    befAnswerMsg += Communication.CalculateSumCheck(befAnswerMsg,
                                                              3, befAnswerMsg.Length);
                    // Lines come from splitting on CR with empty entries removed. If only one line
                    // comes back, the antenna query below is sent instead.
                    if (resData[0] == befAnswerMsg && resData.Length > 1)
                    {
                        // DS-60MUから受信したメッセージからビット以外を削除
                        SendSubCmd = resData[1].Substring(19, 8);
                    }
                    // センサー正常であるが、アンテナに何もつながっていないもしくはアンテナが壊れている可能性がある
                    else if (resData[0] == befAnswerMsg && resData.Length == 1)
                    {
                        // センサー正常であるが、アンテナに何もつながっていないもしくはアンテナが壊れている可能性があるため、
                        // アンテナに何か取つ ついているかどうかをPCからセンサにコマンド送信する(51モニタ? 30ch?コマンド)
                        SendCmd = "PCcccc0SCRW" + antennaPort.ToString();
                        SendCmd += stationAntenna.ToString("X4");
                        // Same frame layout as the first query, but the sub-command is "?71".
                        SubCmd = "::" + to.ToString("X") + antennaPort.ToString() + "?71";
                        SumCheck = Communication.CalculateSumCheck(SubCmd, 3, SubCmd.Length);
                        SubCmd += SumCheck + "\r";

                        StrCodeLen = SubCmd.Length.ToString("X4");
                        SendCmd += StrCodeLen;

                        // ホストからのコマンドを組込む
                        SendCmd += SubCmd;

                        SendCmd += "CKSU" + "\r";

                        byte[] SendCmdByte_2 = sjisEnc.GetBytes(SendCmd);
                        Communication.Comm_InternalCommandSet(SendCmdByte_2, SendCmd.Length);
                        byte[] RecData_2 = await Communication.Comm_Access_Contoroller(SendCmdByte_2, 3000, false);

                        // 応答データ(全体)の文字列変換
                        StrCode = sjisEnc.GetString(RecData_2);

                        // 応答データ(データ部分)を文字変換
                        SendSubCmd = StrCode.Substring(17, StrCode.Length - 18 - 5);   // データ部以外を削除

                        // 応答データ分割
                        resData = SendSubCmd.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                        // The first line of the "?71" reply is used directly and isn't compared
                        // with the acknowledgement. The same eight characters starting at index 19
                        // are taken as in the normal path.
                        SendSubCmd = resData[0].Substring(19, 8);
                    }
                    else
                    {
                        // 失敗
                        await RDWT_Control_Continue();
                        // Reached when the first line doesn't match the acknowledgement. No rap
                        // field has been written at this point, and SMRW1 is not sent on this
                        // path.
                        return false;
                    }

                    #region デバイスのマスクパラメータ取得
                    //区切れごとにリストに格納
                    Stack<string> allBits = new Stack<string>();
                    // Splits the eight characters into four two-character pairs in order.
                    // "01030200" pushes "01", "03", "02", "00".
                    for (int i = 0; i < 8; i += 2)
                    {
                        allBits.Push(SendSubCmd[i] + "" + SendSubCmd[i + 1]);
                    }
                    string bits1and2 = "";
                    string bits3and4 = "";
                    string bits5and6 = "";
                    string bits7and8 = "";

                    // The stack gives the pairs back last first, so the pops go from the rightmost
                    // pair to the leftmost. With "01030200": bits7and8 = "00", bits5and6 = "02",
                    // bits3and4 = "03", bits1and2 = "01". That yields rwMask true, rwTarget S3,
                    // rwAction A2 and rwMaskBank 0.
                    bits7and8 = allBits.Pop();
                    bits5and6 = allBits.Pop();
                    bits3and4 = allBits.Pop();
                    bits1and2 = allBits.Pop();

                    // None of these switches has a default, so a pair outside the listed values
                    // leaves that rap field as it was.
                    switch (bits1and2)
                    {
                        case "00":
                            rap.rwMask = false;
                            break;
                        case "01":
                            rap.rwMask = true;
                            break;
                    }
                    // Only "00" to "04" are recognised here. For example, "05" keeps the previous
                    // rwTarget.
                    switch (bits3and4)
                    {
                        case "00":
                            rap.rwTarget = EmTarget.S0;
                            break;
                        case "01":
                            rap.rwTarget = EmTarget.S1;
                            break;
                        case "02":
                            rap.rwTarget = EmTarget.S2;
                            break;
                        case "03":
                            rap.rwTarget = EmTarget.S3;
                            break;
                        case "04":
                            rap.rwTarget = EmTarget.SL;
                            break;
                    }
                    // Pairs "00" to "07" map to A0 to A7 in order.
                    switch (bits5and6)
                    {
                        case "00":
                            rap.rwAction = EmAction.A0;
                            break;
                        case "01":
                            rap.rwAction = EmAction.A1;
                            break;
                        case "02":
                            rap.rwAction = EmAction.A2;
                            break;
                        case "03":
                            rap.rwAction = EmAction.A3;
                            break;
                        case "04":
                            rap.rwAction = EmAction.A4;
                            break;
                        case "05":
                            rap.rwAction = EmAction.A5;
                            break;
                        case "06":
                            rap.rwAction = EmAction.A6;
                            break;
                        case "07":
                            rap.rwAction = EmAction.A7;
                            break;
                    }
                    #endregion

                    // Parses the last pair as hex, so "0A" gives 10 and the range is 0 to 255. A
                    // non-hex pair throws FormatException and ends in the catch. The three fields
                    // above have already been written by then.
                    rap.rwMaskBank = Convert.ToInt32(bits7and8, 16);
                }

                // 内部処理禁止解除

                // コントローラに内部処理禁止と再開を要求する
                // Send internal processing inhibition and resumption to the controller
                string internalCommandPermitSendData = "PCcccc0SMRW1";
                internalCommandPermitSendData += "CKSU" + "\r";
                byte[] internalCommandPermitSendDataByte = sjisEnc.GetBytes(internalCommandPermitSendData);
                Communication.Comm_InternalCommandSet(internalCommandPermitSendDataByte, internalCommandPermitSendData.Length);
                // Sent only when decoding finished without an exception. Its reply is checked the
                // same way as the SMRW0 reply.
                byte[] internalCommandPermitRecData_ = await Communication.Comm_Access_Contoroller(internalCommandPermitSendDataByte, 3000, false);

                // 内部処理禁止コマンド結果判定
                // Result judgement of internal processing prohibition command
                if (internalCommandPermitRecData_[0] == 0 && internalCommandPermitRecData_.Length == 1)
                {
                    result = false;
                }

                // true only when neither the SMRW0 reply nor the SMRW1 reply was a single zero
                // byte.
                return result;
            }
            catch (Exception e)
            {
                // Any exception, including short replies, bad indexes or hex parse errors, becomes
                // false. Settings already written to rap stay as they were, and resume is still
                // sent.
                await RDWT_Control_Continue();
                return false;
            }
        }
        /// <summary>
        /// セレクト 設定 更新要求 (CS207-208)
        /// </summary>
        /// <param name="antennaPort">アンテナポート番号</param>
        /// <returns>成否</returns>
        public static async Task<bool> GetSelectSetting(int antennaPort)
        {
            // Same setup and SMRW0 handling as GetMaskSetting. Only the query text and the decoded
            // fields differ.
            Encoding sjisEnc = Encoding.GetEncoding("shift_jis");
            bool result = true;
            int stationAntenna = 500;

            // As above, to stays 0 for ports other than the two defined constants.
            int to = 0;
            if (antennaPort == IntDefine.ANT_PORT_0)
            {
                to = rap.wStationAnt0;
            }
            else if (antennaPort == IntDefine.ANT_PORT_1)
            {
                to = rap.wStationAnt1;
            }

            try
            {
                // コントローラに内部処理禁止と再開を要求する
                // Send internal processing inhibition and resumption to the controller
                string InternalCommandForbidSendData = "PCcccc0SMRW0";
                InternalCommandForbidSendData += "CKSU" + "\r";
                byte[] InternalCommandForbidSendDataByte = sjisEnc.GetBytes(InternalCommandForbidSendData);
                Communication.Comm_InternalCommandSet(InternalCommandForbidSendDataByte, InternalCommandForbidSendData.Length);
                // From here on, every way out of the try sends SMRW1 or RDWT_Control_Continue.
                byte[] InternalCommandForbidRecData_ = await Communication.Comm_Access_Contoroller(InternalCommandForbidSendDataByte, 3000, false);

                // 内部処理禁止コマンド結果判定
                // Result judgement of internal processing prohibition command
                if (InternalCommandForbidRecData_[0] == 0 && InternalCommandForbidRecData_.Length == 1)
                {
                    // Doesn't stop the query; it only makes the final return value false.
                    result = false;
                }

                // Select状態を取得(AT)
                string SendCmd;
                string StrCode;
                string StrCodeLen;
                string SubCmd;
                string SendSubCmd;
                string SumCheck;

                {
                    SendCmd = "PCcccc0SCRW" + antennaPort.ToString();
                    SendCmd += stationAntenna.ToString("X4");
                    // Differs from the mask query only in "?D2*5000000100H". The reply carries ten
                    // data characters instead of eight.
                    SubCmd = "::" + to.ToString("X") + antennaPort.ToString("X") + "?D2*5000000100H";
                    SumCheck = Communication.CalculateSumCheck(SubCmd, 3, SubCmd.Length);
                    SubCmd += SumCheck + "\r";

                    StrCodeLen = SubCmd.Length.ToString("X4");
                    SendCmd += StrCodeLen;

                    // ホストからのコマンドを組込む
                    SendCmd += SubCmd;

                    SendCmd += "CKSU" + "\r";

                    byte[] SendCmdByte = sjisEnc.GetBytes(SendCmd);
                    Communication.Comm_InternalCommandSet(SendCmdByte, SendCmd.Length);
                    byte[] RecData_ = await Communication.Comm_Access_Contoroller(SendCmdByte, 3000, false);

                    // 応答データ(全体)の文字列変換
                    StrCode = sjisEnc.GetString(RecData_);

                    // 応答データ(データ部分)を文字変換
                    SendSubCmd = StrCode.Substring(17, StrCode.Length - 18 - 5);   // データ部以外を削除

                    // 応答データ分割
                    string[] resData = SendSubCmd.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    // The first reply line must equal this string exactly before the data line is
                    // used.
                    string befAnswerMsg = "::" + to.ToString("X") + antennaPort.ToString("X") + "$";
                    befAnswerMsg += Communication.CalculateSumCheck(befAnswerMsg,
                                                              3, befAnswerMsg.Length);
                    // With more than one line, the second line holds the settings, and ten
                    // characters from index 19 are taken.
                    if (resData[0] == befAnswerMsg && resData.Length > 1)
                    {
                        // DS-60MUから受信したメッセージからビット以外を削除
                        SendSubCmd = resData[1].Substring(19, 10);
                    }
                    // センサー正常であるが、アンテナに何もつながっていないもしくはアンテナが壊れている可能性がある
                    else if (resData[0] == befAnswerMsg && resData.Length == 1)
                    {
                        // センサー正常であるが、アンテナに何もつながっていないもしくはアンテナが壊れている可能性があるため、
                        // アンテナに何か取つ ついているかどうかをPCからセンサにコマンド送信する(51モニタ? 30ch?コマンド)
                        SendCmd = "PCcccc0SCRW" + antennaPort.ToString();
                        SendCmd += stationAntenna.ToString("X4");
                        // Fallback query sent when only the acknowledgement came back. Its first
                        // line is used without checking it.
                        SubCmd = "::" + to.ToString("X") + antennaPort.ToString() + "?71";
                        SumCheck = Communication.CalculateSumCheck(SubCmd, 3, SubCmd.Length);
                        SubCmd += SumCheck + "\r";

                        StrCodeLen = SubCmd.Length.ToString("X4");
                        SendCmd += StrCodeLen;

                        // ホストからのコマンドを組込む
                        SendCmd += SubCmd;

                        SendCmd += "CKSU" + "\r";

                        byte[] SendCmdByte_2 = sjisEnc.GetBytes(SendCmd);
                        Communication.Comm_InternalCommandSet(SendCmdByte_2, SendCmd.Length);
                        byte[] RecData_2 = await Communication.Comm_Access_Contoroller(SendCmdByte_2, 3000, false);

                        // 応答データ(全体)の文字列変換
                        StrCode = sjisEnc.GetString(RecData_2);

                        // 応答データ(データ部分)を文字変換
                        SendSubCmd = StrCode.Substring(17, StrCode.Length - 18 - 5);   // データ部以外を削除

                        // 応答データ分割
                        resData = SendSubCmd.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                        // Ten characters, so a line shorter than 29 characters throws and ends in
                        // the catch.
                        SendSubCmd = resData[0].Substring(19, 10);
                    }
                    else
                    {
                        // 失敗
                        await RDWT_Control_Continue();
                        // rap hasn't been touched yet on this path, and SMRW1 is not sent.
                        return false;
                    }

                    #region デバイスのQuerySEL.パラメータ取得
                    //区切れごとにリストに格納
                    Stack<string> allBits = new Stack<string>();
                    // Five pairs: "0302010401" pushes "03", "02", "01", "04", "01".
                    for (int i = 0; i < 10; i += 2)
                    {
                        allBits.Push(SendSubCmd[i] + "" + SendSubCmd[i + 1]);
                    }
                    string bits1and2 = "";
                    string bits3and4 = "";
                    string bits5and6 = "";
                    string bits7and8 = "";
                    string bits9and10 = "";

                    // The pops go from the rightmost pair to the leftmost. With "0302010401":
                    // rwSEL InSelectedTag, rwSesFlag S2, rwFlagTarget B, rwQValue Q04,
                    // rwQueryAdjust Dynamic.
                    bits9and10 = allBits.Pop();
                    bits7and8 = allBits.Pop();
                    bits5and6 = allBits.Pop();
                    bits3and4 = allBits.Pop();
                    bits1and2 = allBits.Pop();

                    // Pairs "00" to "03" are recognised. Any other pair leaves rwSEL unchanged,
                    // and the same holds for every switch below.
                    switch (bits1and2)
                    {
                        case "00":
                            rap.rwSEL = EmSEL.AllTag00;
                            break;
                        case "01":
                            rap.rwSEL = EmSEL.AllTag01;
                            break;
                        case "02":
                            rap.rwSEL = EmSEL.NotSelectedTag;
                            break;
                        case "03":
                            rap.rwSEL = EmSEL.InSelectedTag;
                            break;
                    }
                    switch (bits3and4)
                    {
                        case "00":
                            rap.rwSesFlag = EmSesFlag.S0;
                            break;
                        case "01":
                            rap.rwSesFlag = EmSesFlag.S1;
                            break;
                        case "02":
                            rap.rwSesFlag = EmSesFlag.S2;
                            break;
                        case "03":
                            rap.rwSesFlag = EmSesFlag.S3;
                            break;
                    }
                    // Only "00" to "02" are mapped. "02" selects A_B.
                    switch (bits5and6)
                    {
                        case "00":
                            rap.rwFlagTarget = EmFlagTarget.A;
                            break;
                        case "01":
                            rap.rwFlagTarget = EmFlagTarget.B;
                            break;
                        case "02":
                            rap.rwFlagTarget = EmFlagTarget.A_B;
                            break;
                    }
                    // The case labels use uppercase hex, so "0a" matches nothing and rwQValue
                    // stays as before.
                    switch (bits7and8)
                    {
                        case "00":
                            rap.rwQValue = EmQValue.Q00;
                            break;
                        case "01":
                            rap.rwQValue = EmQValue.Q01;
                            break;
                        case "02":
                            rap.rwQValue = EmQValue.Q02;
                            break;
                        case "03":
                            rap.rwQValue = EmQValue.Q03;
                            break;
                        case "04":
                            rap.rwQValue = EmQValue.Q04;
                            break;
                        case "05":
                            rap.rwQValue = EmQValue.Q05;
                            break;
                        case "06":
                            rap.rwQValue = EmQValue.Q06;
                            break;
                        case "07":
                            rap.rwQValue = EmQValue.Q07;
                            break;
                        case "08":
                            rap.rwQValue = EmQValue.Q08;
                            break;
                        case "09":
                            rap.rwQValue = EmQValue.Q09;
                            break;
                        case "0A":
                            rap.rwQValue = EmQValue.Q0A;
                            break;
                        case "0B":
                            rap.rwQValue = EmQValue.Q0B;
                            break;
                        case "0C":
                            rap.rwQValue = EmQValue.Q0C;
                            break;
                        case "0D":
                            rap.rwQValue = EmQValue.Q0D;
                            break;
                        case "0E":
                            rap.rwQValue = EmQValue.Q0E;
                            break;
                        case "0F":
                            rap.rwQValue = EmQValue.Q0F;
                            break;
                    }
                    // Only "00" (Static) and "01" (Dynamic) are mapped.
                    switch (bits9and10)
                    {
                        case "00":
                            rap.rwQueryAdjust = EmQueryAdjust.Static;
                            break;
                        case "01":
                            rap.rwQueryAdjust = EmQueryAdjust.Dynamic;
                            break;
                    }
                    #endregion
                }

                // 内部処理禁止解除

                // コントローラに内部処理禁止と再開を要求する
                // Send internal processing inhibition and resumption to the controller
                string internalCommandPermitSendData = "PCcccc0SMRW1";
                internalCommandPermitSendData += "CKSU" + "\r";
                byte[] internalCommandPermitSendDataByte = sjisEnc.GetBytes(internalCommandPermitSendData);
                Communication.Comm_InternalCommandSet(internalCommandPermitSendDataByte, internalCommandPermitSendData.Length);
                // Reached only after all five switches have run without an exception.
                byte[] internalCommandPermitRecData_ = await Communication.Comm_Access_Contoroller(internalCommandPermitSendDataByte, 3000, false);

                // 内部処理禁止コマンド結果判定
                // Result judgement of internal processing prohibition command
                if (internalCommandPermitRecData_[0] == 0 && internalCommandPermitRecData_.Length == 1)
                {
                    result = false;
                }

                // false if either the SMRW0 reply or the SMRW1 reply was a single zero byte, even
                // though rap has been updated.
                return result;
            }
            catch (Exception e)
            {
                // Any exception in the try ends here, for example a short reply making Substring
                // or resData[1] throw. SMRW1 isn't sent, RDWT_Control_Continue is awaited instead,
                // and rap fields already written stay as they are.
                await RDWT_Control_Continue();
                return false;
            }
        }
    }
}
