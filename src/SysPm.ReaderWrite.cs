/*
 * Builds settings-write frames for antenna port 0 or 1, sends them to the controller and reports
 * whether the reader accepted each one. There is one private async method per settings block. Each
 * method builds a hex-text payload from static rap and ap fields, adds a sum check from
 * Communication.CalculateSumCheck and a CR, and wraps it in a header holding port, timeout and
 * payload length. The frame is encoded as Shift_JIS, then registered and sent through
 * Communication.Comm_InternalCommandSet and Comm_Access_Contoroller. Reply records are collected
 * by re-sending a continuation frame until a record marked '%' or '#' arrives, the reply is too
 * short or a pass limit is reached. The first record must match the expected acknowledgement, a
 * lone acknowledgement is confirmed with a follow-up ?71 query, and any exception during the
 * exchange yields false.
 */
using DS60MUComm;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading.Tasks;

namespace DS60MUApp
{
    partial class SysPm
    {
        //-------------------------------------------------------------
        // Anntena Settings (Antenna Port 1 block1)
        //-------------------------------------------------------------
        private static async Task<bool> RDWT_ConnectionSettings_WriteBlock1(int antennaPort)
        {
            // Instance creation of the string converter for the character code processings
            Encoding enc;
            // One Shift_JIS instance both encodes the outgoing frame and decodes every reply; each
            // character these frames contain is a single byte in it, so strCmd.Length equals the
            // byte count passed on later.
            enc = Encoding.GetEncoding("shift_jis");

            // Starts true and is lowered only by the ?71 check or the catch; the early
            // return-false paths bypass it.
            bool bRet = true;

            // Rendered as four hex digits in every header of this method, so 10 becomes "000A".
            int timeOut = 10;
            int iStn = 0;
            // A port other than 0 or 1 leaves iStn at 0, skips UI2pm_MainAntUHF and, further down,
            // leaves every payload field empty.
            if(antennaPort == 0)
            {
               UI2pm_MainAntUHF();
                // The frame ID uses rap.wStationAnt0 or rap.wStationAnt1, while the station field
                // written into the payload is read from ap further down.
                iStn = rap.wStationAnt0;
            } else if(antennaPort == 1)
            {
                UI2pm_MainAntUHF();
                iStn = rap.wStationAnt1;
            }

            try
            {
                string strCmd;
                // For port 1 this prefix is "PCcccc0SCRW1000A"; the four-hex-digit payload length,
                // the payload and the trailer are appended only after the payload is complete.
                strCmd = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");  // Fixed value ("PCcccc0SCR")+ (1digit) + (0 + 2digit)
                // Command body
                string strData;
                // iStn is formatted in unpadded hex, so station 1 gives "::10?D1*1..." and station
                // 0x1F gives "::1F0?D1*1..."; the setting fields are appended after the "H".
                strData = "::" + iStn.ToString("X") + "0?D1*100000007H"; // ID + "?D1*1", Write address "00000007", Setting character length "H"
                Stack<string> stDataWriting = new Stack<string>();
                string strBaudRate = "";
                string strDataBits = "";
                string strParity = "";
                string strStopBits = "";
                string strReserve0 = "";
                string strReserve1 = "";
                string strADDR = "";

                // Each setting becomes one two-character field; an enum value missing from a
                // switch leaves its field empty, which shortens the payload and its length field.
                if (antennaPort == 0 || antennaPort == 1)
                {
                    // Buadrate
                    switch (antennaPort == 0 ? ap.wBaudRateAnt0 : ap.wBaudRateAnt1)
                    {
                        // Baud rate codes rise with the rate, and strProtcolVer's value is used as
                        // the code for 19200.
                        case EmBaudRate.BaudRate9600:
                            strBaudRate = "00";
                            break;
                        case EmBaudRate.BaudRate19200:
                            strBaudRate = strProtcolVer;
                            break;
                        case EmBaudRate.BaudRate38400:
                            strBaudRate = "02";
                            break;
                        case EmBaudRate.BaudRate57600:
                            strBaudRate = "03";
                            break;
                        case EmBaudRate.BaudRate115200:
                            strBaudRate = "04";
                            break;
                        case EmBaudRate.BaudRate230400:
                            strBaudRate = "05";
                            break;
                    }

                    // Data Bits
                    switch (antennaPort == 0 ? ap.wDataBitsAnt0 : ap.wDataBitsAnt1)
                    {
                        // As with baud rate, the first option is written as "00" and the second
                        // takes strProtcolVer's value; parity and stop bits below follow the same
                        // pattern.
                        case EmDataBits.DataBits7:
                            strDataBits = "00";
                            break;
                        case EmDataBits.DataBits8:
                            strDataBits = strProtcolVer;
                            break;
                    }

                    // Parity
                    switch (antennaPort == 0 ? ap.wParityAnt0 : ap.wParityAnt1)
                    {
                        case Parity.None:
                            strParity = "00";
                            break;
                        case Parity.Even:
                            strParity = strProtcolVer;
                            break;
                        case Parity.Odd:
                            strParity = "02";
                            break;
                    }

                    // Stop Bits
                    switch (antennaPort == 0 ? ap.wStopBitsAnt0 : ap.wStopBitsAnt1)
                    {
                        case StopBits.One:
                            strStopBits = "00";
                            break;
                        case StopBits.Two:
                            strStopBits = strProtcolVer;
                            break;
                    }

                    // Both reserved fields are written as "00" whenever the port is 0 or 1.
                    strReserve0 = "00";
                    strReserve1 = "00";

                    // Station (Reader address)
                    strADDR = (antennaPort == 0) ? (ap.wStationAnt0.ToString("X2")) : (ap.wStationAnt1.ToString("X2"));
                }

                // Field order is baud rate, data bits, parity, stop bits, two reserved fields,
                // then station; 9600 baud, 7 data bits, no parity, one stop bit and station 1
                // append "000000000000" followed by "01".
                strData += strBaudRate;
                strData += strDataBits;
                strData += strParity;
                strData += strStopBits;
                strData += strReserve0;
                strData += strReserve1;
                strData += strADDR;

                // The sum check is taken over the payload built so far, passing 3 and the payload
                // length, and is placed before the terminating CR; the header is not part of it.
                string strSUM = Communication.CalculateSumCheck(strData, 3, strData.Length);
                strData += strSUM + "\r";

                // Number of bytes of the communication command
                int iLen = strData.Length;
                // The length counts payload, sum check and CR in characters, as four hex digits; a
                // 40-character payload gives "0028".
                string strLen = iLen.ToString("X4");

                strCmd += strLen;
                strCmd += strData;
                // The literal "CKSU\r" trailer follows the payload in every request frame built
                // here.
                strCmd += "CKSU\r";

                byte[] txBuff = enc.GetBytes(strCmd);
                // The frame is registered with Comm_InternalCommandSet before
                // Comm_Access_Contoroller sends the same buffer and returns the reply bytes.
                Communication.Comm_InternalCommandSet(txBuff, strCmd.Length);

                byte[] rxBuff = new byte[1024];
                var retValue = 0;
                String strInfo = "";

                // The awaited reply replaces the 1024-byte array allocated above and is decoded
                // with the same Shift_JIS encoding.
                rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                strInfo = enc.GetString(rxBuff);

                // Response acquisition processing
                String str_RetData = "";
                // b_EndFlag is set by a terminating record or by the pass limit; i_Times counts
                // the passes.
                bool b_EndFlag = false;
                int i_Times = 0;
                retValue = 0;
                while (true)
                {
                    // A reply of 16 characters or fewer has no complete count field and ends
                    // collection with whatever was gathered; if that happens on the first pass,
                    // str_RetData stays empty and the method returns false below.
                    if (strInfo.Length <= 16) break;
                    String strStatus = strInfo.Substring(11, 2);
                    // Characters 13 to 16 are a hex count; "0000" means nothing is collected this
                    // pass and the loop polls again.
                    retValue = Convert.ToInt32(strInfo.Substring(13, 4), 16);
                    if (retValue > 0)
                    {
                        // The leading 17 letters and the trailing <STX>and 4-letter Sum check are removed 
                        strInfo = strInfo.Substring(17, strInfo.Length - 17 - 5);

                        // Response data analysis
                        int rows = 0;
                        // Each CR-separated record is appended with its CR, so records from
                        // several polls join into one list; the empty element after a trailing CR
                        // adds a bare CR that the later RemoveEmptyEntries split discards.
                        String[] strRecord = strInfo.Split('\r');
                        foreach (String info in strRecord)
                        {
                            rows++;
                            str_RetData += info + "\r";
                            // Check if the reading has completed up to the last reception bank
                            if (info.Length > 5)
                            {
                                // The fifth character of a record marks its kind; for a one-digit
                                // station the acknowledgement "::10$..." has '$' there, so it
                                // alone does not end collection.
                                if (info.Substring(4, 1) == "%" || info.Substring(4, 1) == "#") b_EndFlag = true;
                            }
                        }
                    }

                    i_Times++;
                    // Past 1000 passes collection stops even without a terminating record, and the
                    // records gathered so far are checked.
                    if (i_Times > 1000) b_EndFlag = true;
                    if (b_EndFlag) break;
                    // The continuing response
                    strCmd = "PCbbbb0SCRW" + antennaPort.ToString() + timeOut.ToString("X4") + "0000ssss\r";
                    txBuff = enc.GetBytes(strCmd);
                    // retValue only holds the frame length here; the next pass overwrites it from
                    // the reply.
                    retValue = strCmd.Length;
                    Communication.Comm_InternalCommandSet(txBuff, retValue);

                    rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                    strInfo = enc.GetString(rxBuff);
                }

				// Checkup of the response data 
				string strRes = str_RetData;
                // With no records collected, no reply was understood and the write counts as
                // failed.
                if (str_RetData.Length <= 0) return false;

                // RemoveEmptyEntries drops the blanks left by trailing CRs; if every entry is
                // blank the array is empty, strArray[0] throws, and the catch turns that into
                // false.
                string[] strArray = strRes.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);

                // The expected acknowledgement for station 1 is "::10$" followed by its sum check,
                // computed the same way as for the request.
                string strOK = "::" + iStn.ToString("X") + "0$";
                strOK += Communication.CalculateSumCheck(strOK, 3, strOK.Length);
                // An acknowledgement followed by further records is accepted as it stands, leaving
                // bRet true.
                if (strArray[0] == strOK && strArray.Length > 1)
                {
                }
                else if (strArray[0] == strOK && strArray.Length == 1)
                {
                    // A lone acknowledgement leads to a "?71" query in the same frame layout, for
                    // station 1 the payload "::10?71" plus sum check and CR.
                    strCmd = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");
                    strData = "::" + iStn.ToString("X") + "0?71";
                    strSUM = Communication.CalculateSumCheck(strData, 3, strData.Length);
                    strData += strSUM + "\r";
                    iLen = strData.Length;
                    strLen = iLen.ToString("X4");

                    strCmd += strLen;
                    strCmd += strData;
                    strCmd += "CKSU\r";

                    txBuff = enc.GetBytes(strCmd);
                    Communication.Comm_InternalCommandSet(txBuff, strCmd.Length);

                    rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                    strInfo = enc.GetString(rxBuff);

                    // This trim drops 17 leading and 6 trailing characters without checking the
                    // count field first; a reply shorter than 23 characters makes Substring throw,
                    // which ends in false through the catch.
                    strRes = strInfo.Substring(17, strInfo.Length - 18 - 5);
                    strArray = strRes.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    // The write counts as done only when the "?71" reply is a '#' (completed) record.
                    if (strArray[0].Substring(4, 1) != "#") bRet = false;
                }
                else return false;
            }
            catch (Exception e)
            {
                // Exceptions from parsing, hex conversion, indexing or communication all surface
                // only as a false result.
                bRet = false;
            }

            // true means the acknowledgement came with further records, or the ?71 reply's first
            // record was marked '#'.
            return bRet;
        }

        //-------------------------------------------------------------
        // Anntena Settings（ Antenna Port 1 block2）
        //-------------------------------------------------------------
        private static async Task<bool> RDWT_ConnectionSettings_WriteBlock2(int antennaPort)
        {
            // Instance creation of the string converter for the character code processings
            Encoding enc;
            enc = Encoding.GetEncoding("shift_jis");

            bool bRet = true;

            int timeOut = 10;
            int iStn = 0;
            // Unlike WriteBlock1, no UI2pm_MainAntUHF call comes before the station is read; a
            // port other than 0 or 1 uses station 0.
            if(antennaPort == 0)
            {
                iStn = rap.wStationAnt0;
            } else if(antennaPort == 1)
            {
                iStn = rap.wStationAnt1;
            }

            try
            {
                string strCmd;
                strCmd = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");  // Fixed value ("PCcccc0SCR")+ (1digit) + (0 + 2digit)
                // Command body
                string strData;
                // For station 2 the payload starts "::20?D1*200000003H".
                strData = "::" + iStn.ToString("X") + "0?D1*200000003H"; // ID + "?D1*2", Write address "00000003", Setting character length "H"
                // All three fields are zero, so no setting value enters this payload.
                strData += "000000"; // Fixed value
                string strSUM = Communication.CalculateSumCheck(strData, 3, strData.Length);
                strData += strSUM + "\r";

                // Number of bytes of the communication command
                int iLen = strData.Length;
                string strLen = iLen.ToString("X4");

                // Framing matches WriteBlock1: header with port and "000A", four-hex-digit length,
                // payload, then "CKSU\r".
                strCmd += strLen;
                strCmd += strData;
                strCmd += "CKSU\r";

                byte[] txBuff = enc.GetBytes(strCmd);
                Communication.Comm_InternalCommandSet(txBuff, strCmd.Length);

                byte[] rxBuff = new byte[1024];
                string strInfo;
                rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                strInfo = enc.GetString(rxBuff);

                // Response acquisition processing
                String str_RetData = "";
                bool b_EndFlag = false;
                int i_Times = 0;
                int retValue = 0;
                while (true)
                {
                    // Collection follows the same rules as in WriteBlock1, including the 1000-pass
                    // limit.
                    if (strInfo.Length <= 16) break;
                    String strStatus = strInfo.Substring(11, 2);
                    retValue = Convert.ToInt32(strInfo.Substring(13, 4), 16);
                    if (retValue > 0)
                    {
                        // The leading 17 letters and the trailing <STX>and 4-letter Sum check are removed 
                        strInfo = strInfo.Substring(17, strInfo.Length - 17 - 5);

                        // Response data analysis
                        int rows = 0;
                        String[] strRecord = strInfo.Split('\r');
                        foreach (String info in strRecord)
                        {
                            rows++;
                            str_RetData += info + "\r";
                            // Check if the reading has completed up to the last reception bank
                            if (info.Length > 5)
                            {
                                if (info.Substring(4, 1) == "%" || info.Substring(4, 1) == "#") b_EndFlag = true;
                            }
                        }
                    }

                    i_Times++;
                    if (i_Times > 1000) b_EndFlag = true;
                    if (b_EndFlag) break;
                    // The continuing response
                    strCmd = "PCbbbb0SCRW" + antennaPort.ToString() + timeOut.ToString("X4") + "0000ssss\r";
                    txBuff = enc.GetBytes(strCmd);
                    retValue = strCmd.Length;
                    Communication.Comm_InternalCommandSet(txBuff, retValue);

                    rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                    strInfo = enc.GetString(rxBuff);
                }

                // Checkup of the response data 
                string strRes = str_RetData;
                if (str_RetData.Length <= 0) return false;

                string[] strArray = strRes.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);

                string strOK = "::" + iStn.ToString("X") + "0$";
                strOK += Communication.CalculateSumCheck(strOK, 3, strOK.Length);
                // As in WriteBlock1, extra records after the acknowledgement mean success, and a
                // lone acknowledgement is confirmed with "?71".
                if (strArray[0] == strOK && strArray.Length > 1)
                {
                }
                else if (strArray[0] == strOK && strArray.Length == 1)
                {
                    strCmd = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");
                    strData = "::" + iStn.ToString("X") + "0?71";
                    strSUM = Communication.CalculateSumCheck(strData, 3, strData.Length);
                    strData += strSUM + "\r";
                    iLen = strData.Length;
                    strLen = iLen.ToString("X4");

                    strCmd += strLen;
                    strCmd += strData;
                    strCmd += "CKSU\r";

                    txBuff = enc.GetBytes(strCmd);
                    Communication.Comm_InternalCommandSet(txBuff, strCmd.Length);

                    rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                    strInfo = enc.GetString(rxBuff);

                    // On this path only a '#' in the fifth character of the first ?71 record keeps
                    // the result true.
                    strRes = strInfo.Substring(17, strInfo.Length - 18 - 5);
                    strArray = strRes.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    if (strArray[0].Substring(4, 1) != "#") bRet = false;
                }
                else return false;
            }
            catch (Exception e)
            {
                // Any exception in the exchange yields false.
                bRet = false;
            }

            return bRet;
        }

        //-------------------------------------------------------------
        // Operation Setting (Tag Memory write)
        // Block2 = Gateway
        // Block3 = Basic Setting
        // Block4 = Mask Setting
        // Block5 = Extended Setting
        //-------------------------------------------------------------
        private static async Task<bool> RDWT_OperationSettings_WriteBlock2(int antennaPort)
        {
            // Instance creation of the string converter for the character code processings
            Encoding enc;
            enc = Encoding.GetEncoding("shift_jis");

            bool bRet = true;

            // Operation-setting frames use timeout 200, written "00C8" in every header, and stop
            // collecting after 50 passes instead of 1000.
            int timeOut = 200;
            int iStn = 0;
            if (antennaPort == 0)
            {
                // Ports other than 0 or 1 fall back to station 0 for the frame ID and the
                // acknowledgement.
                iStn = rap.wStationAnt0;
            }
            else if (antennaPort == 1)
            {
                iStn = rap.wStationAnt1;
            }

            try
            {
                string strCmd;
                strCmd = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");  // Fixed value ("PCcccc0SCR")+ (1digit) + (0 + 2digit)
                // Command body
                string strData;
                strData = "::" + iStn.ToString("X") + "0?D3*2000000009H"; // ID + "?D3*2", Write address "00000002", Setting character length "H"
                // Each model branch appends nine two-character fields: seven or four on/off flags
                // (strProtcolVer's value when true, "00" when false), zero padding, then a power
                // byte of 24 or 30 minus the stored dBm value, so 24 - 4 = 20 gives "14" and a
                // negative result renders as eight hex digits. If neither model name matches,
                // nothing follows the "H".
                if (GlobalVariables.Global_SelectedModelName == "DS-10URW")
                {
                    // RW-9-2-10
                    strData += rap.rw9210 == true ? strProtcolVer : "00"; // ON-OFF
                    // RW-9-2-12
                    strData += rap.rw9212 == true ? strProtcolVer : "00"; // ON-OFF
                    // RW-9-2-14
                    strData += rap.rw9214 == true ? strProtcolVer : "00"; // ON-OFF
                    // RW-9-2-16
                    strData += rap.rw9216 == true ? strProtcolVer : "00"; // ON-OFF
                    // RW-9-2-18
                    strData += rap.rw9218 == true ? strProtcolVer : "00"; // ON-OFF
                    // RW-9-2-20
                    strData += rap.rw9220 == true ? strProtcolVer : "00"; // ON-OFF
                    // RW-9-2-22
                    strData += rap.rw9222 == true ? strProtcolVer : "00"; // ON-OFF

                    // Fixed value
                    strData += "00";
                    // dbm
                    strData += (24 - rap.rwdBm10).ToString("X2"); 
                }
                else if (GlobalVariables.Global_SelectedModelName == "DS-20URW")
                {
                    // RW-9-2-16
                    strData += rap.rw916 == true ? strProtcolVer : "00"; // ON-OFF
                    // RW-9-2-18
                    strData += rap.rw918 == true ? strProtcolVer : "00"; // ON-OFF
                    // RW-9-2-19
                    strData += rap.rw919 == true ? strProtcolVer : "00"; // ON-OFF
                    // RW-9-2-20
                    strData += rap.rw920 == true ? strProtcolVer : "00"; // ON-OFF

                    // Fixed value
                    strData += "00000000";
                    // dbm
                    strData += (30 - rap.rwdBm20).ToString("X2");
                }

                // The sum check covers whichever model payload was built, or only the address
                // prefix if none was.
                string strSUM = Communication.CalculateSumCheck(strData, 3, strData.Length);
                strData += strSUM + "\r";

                // Number of bytes of the communication command
                int iLen = strData.Length;
                string strLen = iLen.ToString("X4");

                strCmd += strLen;
                strCmd += strData;
                strCmd += "CKSU\r";

                byte[] txBuff = enc.GetBytes(strCmd);
                Communication.Comm_InternalCommandSet(txBuff, strCmd.Length);

                byte[] rxBuff = new byte[1024];
                string strInfo;
                // The first reply is awaited before collection begins, just as in the
                // connection-setting writes.
                rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                strInfo = enc.GetString(rxBuff);

                // Response acquisition processing
                String str_RetData = "";
                bool b_EndFlag = false;
                int i_Times = 0;
                int retValue = 0;
                while (true)
                {
                    // A reply too short to hold the count field ends collection at once.
                    if (strInfo.Length <= 16) break;
                    String strStatus = strInfo.Substring(11, 2);
                    retValue = Convert.ToInt32(strInfo.Substring(13, 4), 16);
                    if (retValue > 0)
                    {
                        // The leading 17 letters and the trailing <STX>and 4-letter Sum check are removed 
                        strInfo = strInfo.Substring(17, strInfo.Length - 17 - 5);

                        // Response data analysis
                        int rows = 0;
                        String[] strRecord = strInfo.Split('\r');
                        foreach (String info in strRecord)
                        {
                            rows++;
                            str_RetData += info + "\r";
                            // Check if the reading has completed up to the last reception bank
                            if (info.Length > 5)
                            {
                                if (info.Substring(4, 1) == "%" || info.Substring(4, 1) == "#") b_EndFlag = true;
                            }
                        }
                    }

                    i_Times++;
                    // After 50 passes collection ends even if no '%' or '#' record has arrived.
                    if (i_Times > 50) b_EndFlag = true;
                    if (b_EndFlag) break;
                    // The continuing response
                    strCmd = "PCbbbb0SCRW" + antennaPort.ToString() + timeOut.ToString("X4") + "0000ssss\r";
                    txBuff = enc.GetBytes(strCmd);
                    retValue = strCmd.Length;
                    Communication.Comm_InternalCommandSet(txBuff, retValue);

                    rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                    strInfo = enc.GetString(rxBuff);
                }

                // Checkup of the response data 
                string strRes = str_RetData;
                if (str_RetData.Length <= 0) return false;

                string[] strArray = strRes.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);

                // The acknowledgement check is the same as in the connection-setting writes, keyed
                // on the station chosen above.
                string strOK = "::" + iStn.ToString("X") + "0$";
                strOK += Communication.CalculateSumCheck(strOK, 3, strOK.Length);
                if (strArray[0] == strOK && strArray.Length > 1)
                {
                }
                else if (strArray[0] == strOK && strArray.Length == 1)
                {
                    // The ?71 confirmation frame also carries timeout 200 as "00C8".
                    strCmd = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");
                    strData = "::" + iStn.ToString("X") + "0?71";
                    strSUM = Communication.CalculateSumCheck(strData, 3, strData.Length);
                    strData += strSUM + "\r";
                    iLen = strData.Length;
                    strLen = iLen.ToString("X4");

                    strCmd += strLen;
                    strCmd += strData;
                    strCmd += "CKSU\r";

                    txBuff = enc.GetBytes(strCmd);
                    Communication.Comm_InternalCommandSet(txBuff, strCmd.Length);

                    rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                    strInfo = enc.GetString(rxBuff);

                    // A ?71 reply shorter than 23 characters throws here and yields false through
                    // the catch.
                    strRes = strInfo.Substring(17, strInfo.Length - 18 - 5);
                    strArray = strRes.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    if (strArray[0].Substring(4, 1) != "#") bRet = false;
                }
                else return false;
            }
            catch (Exception e)
            {
                // Any exception in the exchange yields false.
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Writes block 3 for the given bank. The payload holds the output switch, receive timeout,
        /// response confirmation time and output time, and the bytes are put in order by pushing
        /// them onto a stack and popping them off. It then runs the same send, collect and confirm
        /// steps as the other operation writes.
        /// </summary>
        private static async Task<bool> RDWT_OperationSettings_WriteBlock3(int antennaPort, int bank)
        {
            // Instance creation of the string converter for the character code processings
            Encoding enc;
            enc = Encoding.GetEncoding("shift_jis");

            bool bRet = true;

            int timeOut = 200;
            int iStn = 0;
            if (antennaPort == 0)
            {
                iStn = rap.wStationAnt0;
            }
            else if (antennaPort == 1)
            {
                iStn = rap.wStationAnt1;
            }

            try
            {
                string strCmd;
                strCmd = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");  // Fixed value ("PCcccc0SCR") + (1digit) + (0 + 2digit)
                // Command body
                string strData;
                // bank is unpadded hex right after "*3", so bank 0 gives "?D3*300000000CH" and
                // bank 10 gives "?D3*3A0000000CH".
                strData = "::" + iStn.ToString("X") + "0?D3*3" + bank.ToString("X") + "0000000CH"; // ID + "?D3*Bank", Write address "00000000", Setting character length "H"
                string strRw0 = "";
                string strRw6 = "";
                Stack<string> stDataWriting = new Stack<string>();

                // Output Switch
                switch (rap.rwOM)
                {
                    case EmOM.Time:
                        strRw0 = "00";
                        break;
                    case EmOM.Cycle:
                        strRw0 = strProtcolVer;
                        break;
                }

                // Receive Time-out (Tag Search Time)
                string strRwRC = rap.rwRC.ToString("X4");
                // Bytes are pushed most significant first and popped in reverse, so the frame
                // carries them least significant first: rwRC = 0x0123 pushes "01", "23" and is
                // sent as "2301".
                stDataWriting.Push(strRwRC.Substring(0, 2));
                stDataWriting.Push(strRwRC.Substring(2, 2));

                // Response Confirmation Time
                string strRwOSD = rap.rwOSD.ToString("X4");
                stDataWriting.Push(strRwOSD.Substring(0, 2));
                stDataWriting.Push(strRwOSD.Substring(2, 2));

                // Output Time
                strRw6 = rap.rwOV.ToString("X8");
                // The output time is four bytes: rwOV = 0x00012345 pushes "00", "01", "23", "45"
                // and is sent as "45230100".
                stDataWriting.Push(strRw6.Substring(0, 2));
                stDataWriting.Push(strRw6.Substring(2, 2));
                stDataWriting.Push(strRw6.Substring(4, 2));
                stDataWriting.Push(strRw6.Substring(6, 2));

                // Reserve data
                stDataWriting.Push("00");
                stDataWriting.Push("00");
                stDataWriting.Push("00");

                // Output Switch
                stDataWriting.Push(strRw0);

                // Popping yields output switch, three "00" fields, output time, response
                // confirmation time and receive timeout, twelve fields in all; switch "00", rwOV
                // 1, rwOSD 2 and rwRC 3 give "000000000100000002000300".
                string strWriteData = "";
                while (stDataWriting.Count > 0)
                {
                    strWriteData += stDataWriting.Pop();
                }

                strData += strWriteData;

                // The sum check covers the address prefix and all popped fields.
                string strSUM = Communication.CalculateSumCheck(strData, 3, strData.Length);
                strData += strSUM + "\r";

                // Number of bytes of the communication command
                int iLen = strData.Length;
                string strLen = iLen.ToString("X4");

                strCmd += strLen;
                strCmd += strData;
                strCmd += "CKSU\r";

                byte[] txBuff = enc.GetBytes(strCmd);
                Communication.Comm_InternalCommandSet(txBuff, strCmd.Length);

                byte[] rxBuff = new byte[1024];
                string strInfo;
                rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                strInfo = enc.GetString(rxBuff);

                // Response acquisition processing
                String str_RetData = "";
                bool b_EndFlag = false;
                int i_Times = 0;
                int retValue = 0;
                // Collection uses the same record rules and 50-pass limit as the other operation
                // writes.
                while (true)
                {
                    if (strInfo.Length <= 16) break;
                    String strStatus = strInfo.Substring(11, 2);
                    retValue = Convert.ToInt32(strInfo.Substring(13, 4), 16);
                    if (retValue > 0)
                    {
                        // The leading 17 letters and the trailing <STX>and 4-letter Sum check are removed 
                        strInfo = strInfo.Substring(17, strInfo.Length - 17 - 5);

                        // Response data analysis
                        int rows = 0;
                        String[] strRecord = strInfo.Split('\r');
                        foreach (String info in strRecord)
                        {
                            rows++;
                            str_RetData += info + "\r";
                            // Check if the reading has completed up to the last reception bank
                            if (info.Length > 5)
                            {
                                if (info.Substring(4, 1) == "%" || info.Substring(4, 1) == "#") b_EndFlag = true;
                            }
                        }
                    }

                    i_Times++;
                    if (i_Times > 50) b_EndFlag = true;
                    if (b_EndFlag) break;
                    // The continuing response
                    strCmd = "PCbbbb0SCRW" + antennaPort.ToString() + timeOut.ToString("X4") + "0000ssss\r";
                    txBuff = enc.GetBytes(strCmd);
                    retValue = strCmd.Length;
                    Communication.Comm_InternalCommandSet(txBuff, retValue);

                    rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                    strInfo = enc.GetString(rxBuff);
                }

                // Checkup of the response data 
                string strRes = str_RetData;
                if (str_RetData.Length <= 0) return false;

                string[] strArray = strRes.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);

                string strOK = "::" + iStn.ToString("X") + "0$";
                strOK += Communication.CalculateSumCheck(strOK, 3, strOK.Length);
                // Extra records after the acknowledgement mean success; a lone acknowledgement
                // goes on to the ?71 confirmation.
                if (strArray[0] == strOK && strArray.Length > 1)
                {
                }
                else if (strArray[0] == strOK && strArray.Length == 1)
                {
                    strCmd = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");
                    strData = "::" + iStn.ToString("X") + "0?71";
                    strSUM = Communication.CalculateSumCheck(strData, 3, strData.Length);
                    strData += strSUM + "\r";
                    iLen = strData.Length;
                    strLen = iLen.ToString("X4");

                    strCmd += strLen;
                    strCmd += strData;
                    strCmd += "CKSU\r";

                    txBuff = enc.GetBytes(strCmd);
                    Communication.Comm_InternalCommandSet(txBuff, strCmd.Length);

                    rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                    strInfo = enc.GetString(rxBuff);

                    strRes = strInfo.Substring(17, strInfo.Length - 18 - 5);
                    strArray = strRes.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    // Only a '#' in the fifth character of the first ?71 record keeps the result
                    // true.
                    if (strArray[0].Substring(4, 1) != "#") bRet = false;
                }
                else return false;
            }
            catch (Exception e)
            {
                // Any exception in the exchange yields false.
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Writes block 4 for the given bank, whose payload is a single mask on/off field, and
        /// checks the result with the same collect, acknowledge and ?71 steps as the other
        /// operation writes.
        /// </summary>
        private static async Task<bool> RDWT_OperationSettings_WriteBlock4(int antennaPort, int bank)
        {
            Encoding enc;
            enc = Encoding.GetEncoding("shift_jis");

            bool bRet = true;

            int timeOut = 200;
            int iStn = 0;
            if (antennaPort == 0)
            {
                iStn = rap.wStationAnt0;
            }
            else if (antennaPort == 1)
            {
                iStn = rap.wStationAnt1;
            }

            try
            {
                string strCmd;
                strCmd = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");  // Fixed value ("PCcccc0SCR") + (1digit) + (0 + 2digit)
                                                                                           // Command body
                string strData;
                // Bank 2 gives "?D3*4200000001H"; the one field after "H" is "00" when rwMask is
                // false and strProtcolVer's value otherwise.
                strData = "::" + iStn.ToString("X") + "0?D3*4" + bank.ToString("X") + "00000001H"; // ID + "?D3*Bank", Write address "00000001", Setting character length "H"
                string strMaskSt;
                if (rap.rwMask == false) strMaskSt = "00";
                else strMaskSt = strProtcolVer;
                strData += strMaskSt;

                // The sum check covers the prefix and the mask field, then the CR closes the
                // payload.
                string strSUM = Communication.CalculateSumCheck(strData, 3, strData.Length);
                strData += strSUM + "\r";

                // Number of bytes of the communication command
                int iLen = strData.Length;
                string strLen = iLen.ToString("X4");

                strCmd += strLen;
                strCmd += strData;
                strCmd += "CKSU\r";

                byte[] txBuff = enc.GetBytes(strCmd);
                Communication.Comm_InternalCommandSet(txBuff, strCmd.Length);

                byte[] rxBuff = new byte[1024];
                string strInfo;
                // The first reply is awaited before collection, like the other writes.
                rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                strInfo = enc.GetString(rxBuff);

                // Response acquisition processing
                String str_RetData = "";
                bool b_EndFlag = false;
                int i_Times = 0;
                int retValue = 0;
                while (true)
                {
                    // Replies of 16 characters or fewer end collection with the records gathered
                    // so far.
                    if (strInfo.Length <= 16) break;
                    String strStatus = strInfo.Substring(11, 2);
                    retValue = Convert.ToInt32(strInfo.Substring(13, 4), 16);
                    if (retValue > 0)
                    {
                        // The leading 17 letters and the trailing <STX>and 4-letter Sum check are removed 
                        strInfo = strInfo.Substring(17, strInfo.Length - 17 - 5);

                        // Response data analysis
                        int rows = 0;
                        String[] strRecord = strInfo.Split('\r');
                        foreach (String info in strRecord)
                        {
                            rows++;
                            str_RetData += info + "\r";
                            // Check if the reading has completed up to the last reception bank
                            if (info.Length > 5)
                            {
                                if (info.Substring(4, 1) == "%" || info.Substring(4, 1) == "#") b_EndFlag = true;
                            }
                        }
                    }

                    i_Times++;
                    // Past 50 passes collection stops and the gathered records are checked.
                    if (i_Times > 50) b_EndFlag = true;
                    if (b_EndFlag) break;
                    // The continuing response
                    strCmd = "PCbbbb0SCRW" + antennaPort.ToString() + timeOut.ToString("X4") + "0000ssss\r";
                    txBuff = enc.GetBytes(strCmd);
                    retValue = strCmd.Length;
                    Communication.Comm_InternalCommandSet(txBuff, retValue);

                    rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                    strInfo = enc.GetString(rxBuff);
                }

                // Checkup of the response data 
                string strRes = str_RetData;
                if (str_RetData.Length <= 0) return false;

                string[] strArray = strRes.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);

                string strOK = "::" + iStn.ToString("X") + "0$";
                strOK += Communication.CalculateSumCheck(strOK, 3, strOK.Length);
                // A first record other than the expected acknowledgement, such as an error record,
                // returns false without sending the ?71 query.
                if (strArray[0] == strOK && strArray.Length > 1)
                {
                }
                else if (strArray[0] == strOK && strArray.Length == 1)
                {
                    strCmd = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");
                    strData = "::" + iStn.ToString("X") + "0?71";
                    strSUM = Communication.CalculateSumCheck(strData, 3, strData.Length);
                    strData += strSUM + "\r";
                    iLen = strData.Length;
                    strLen = iLen.ToString("X4");

                    strCmd += strLen;
                    strCmd += strData;
                    strCmd += "CKSU\r";

                    txBuff = enc.GetBytes(strCmd);
                    Communication.Comm_InternalCommandSet(txBuff, strCmd.Length);

                    rxBuff = await Communication.Comm_Access_Contoroller(txBuff, 3000, false);
                    strInfo = enc.GetString(rxBuff);

                    // The first ?71 record must be marked '#' for the result to stay true.
                    strRes = strInfo.Substring(17, strInfo.Length - 18 - 5);
                    strArray = strRes.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    if (strArray[0].Substring(4, 1) != "#") bRet = false;
                }
                else return false;
            }
            catch (Exception e)
            {
                // Any exception in the exchange yields false.
                bRet = false;
            }

            // true means either extra records followed the acknowledgement or the ?71 reply
            // confirmed completion.
            return bRet;
        }
    }
}
