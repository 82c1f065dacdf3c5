/*
 * Builds text commands for a controller, sends them with Communication.Comm_Access_Contoroller,
 * and moves values between the replies and the shared parameter objects ap and rap. Read methods
 * list the wanted keys after a fixed prefix, get key/data pairs from CkResponseKeyAndData, and map
 * each value onto an ap field. Write methods format ap fields as key=value pairs and pass the
 * string to WrcWriteAndCkResponse. Com_AllPmRead and Com_AllPmWrite call the group methods in a
 * fixed order and stop at the first non-zero result. The RDWT block readers wrap a checksummed
 * inner frame addressed by antenna port and station number, and the other RDWT methods place block
 * reads and writes between a pause command and a continue command.
 */
namespace DS60MUApp
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Text;
    using System.Threading.Tasks;
    using DS60MUComm;

    partial class SysPm
    {
        /// <summary>
        /// Reads twelve network and password settings in one command and copies them into ap. It
        /// returns 1 when the transport answers with a lone zero byte or the response check fails.
        /// It returns 0 in dummy mode and otherwise, even if single fields fail to convert. A
        /// failed hex field is logged and its ap field keeps its old value. An unknown
        /// enable/disable word sets that flag to its default and is logged.
        /// </summary>
        public static async Task<int> Com_EthernetRead()
        {
            string cStr;
            cStr = "PCcccc0SRDC";
            cStr += "ethernet_config.use_ip_v4,";
            cStr += "ethernet_config.ip_v4_adr,";
            cStr += "ethernet_config.ip_v4_subnet,";
            cStr += "ethernet_config.ip_v4_gateway,";
            cStr += "ethernet_config.use_ip_v6,";
            cStr += "ethernet_config.use_v6_ra,";
            cStr += "ethernet_config.ip_v6_adr_str,";
            cStr += "ethernet_config.ip_v6_prefix_len,";
            cStr += "ethernet_config.ip_v6_gateway,";
            cStr += "ethernet_config.port0,";
            cStr += "ethernet_config.port1,";
            // The last key has no trailing comma, so the CKSU suffix follows use_password
            // directly.
            cStr += "use_password";
            cStr += "CKSU\r";
            Encoding enc = System.Text.Encoding.GetEncoding("shift_jis");
            byte[] cmd = enc.GetBytes(cStr);
            // This runs before the dummy check, so it also runs in dummy mode. The length is the
            // character count, which equals the byte count because every character in this command
            // is ASCII.
            Communication.Comm_InternalCommandSet(cmd, cStr.Length);
            // In dummy mode the method reports success without contacting the controller, and ap
            // keeps whatever it held before.
            if (bDmyEnable == true)
            {
                return 0;
            }
            byte[] rStr = await Communication.Comm_Access_Contoroller(cmd, 3000, false);
            // A reply of exactly one zero byte is treated as a transport failure and is checked
            // before the bytes are decoded.
            if ((rStr.Length == 1) && (rStr[0] == 0))
            {
                return 1;
            }
            string resStr = enc.GetString(rStr);
            // The 12 equals the number of keys listed in the request. A null result ends the
            // method with 1 before any ap field is touched.
            string[] rKeyAndData = CkResponseKeyAndData(resStr, 12);
            if(rKeyAndData == null)
            {
                return 1;// パラメータ取得失敗　※エラー表示は、CkResponseKeyAndData内で実施済み
            }
            // A reply containing "=!01" is only logged. Parsing goes on, so every field that did
            // come back readable is still applied.
            if (resStr.IndexOf("=!01") >= 0)
            {
                log.WriteLine("ER,Response =!01 Data Error");
            }

            string key = "ethernet_config.use_ip_v4";
            string resData = GetDataFromKeyRDC(key, rKeyAndData);
            // Only the two exact words are recognised. Any other value, including an empty one,
            // turns IPv4 off and writes an error line naming the key.
            switch (resData)
            {
                case "IP_V4_ENABLE": ap.wbIPv4Enable = true; break;
                case "IP_V4_DISABLE": ap.wbIPv4Enable = false; break;
                default:
                    ap.wbIPv4Enable = false;
                    if (resData != "IP_V4_DISABLE")
                    {
                        log.WriteLine("ER, Data " + resData + " Error Set Default for " + key);
                    }
                    break;
            }

            key = "ethernet_config.ip_v4_adr";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            try
            {
                // The address arrives as eight hex digits, two per octet, and is turned into
                // dotted decimal. For example, "C0A80001" becomes 192.168.0.1. Fewer than eight
                // characters or a non-hex pair throws, and the catch below leaves ap.wIPv4Address
                // unchanged.
                int adr0 = Convert.ToInt32(resData.Substring(0, 2), 16);
                int adr1 = Convert.ToInt32(resData.Substring(2, 2), 16);
                int adr2 = Convert.ToInt32(resData.Substring(4, 2), 16);
                int adr3 = Convert.ToInt32(resData.Substring(6, 2), 16);
                ap.wIPv4Address = adr0.ToString() + "." + adr1.ToString() + "." + adr2.ToString() + "." + adr3.ToString();
            }
            catch (Exception)
            {
                log.WriteLine("ER,Convert.ToInt32 ethernet_config.ip_v4_adr " + resData);
            }

            key = "ethernet_config.ip_v4_subnet";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            try
            {
                // Uses the same eight-hex-digit layout as the address. For example, "FFFFFF00"
                // becomes 255.255.255.0.
                int sub0 = Convert.ToInt32(resData.Substring(0, 2), 16);
                int sub1 = Convert.ToInt32(resData.Substring(2, 2), 16);
                int sub2 = Convert.ToInt32(resData.Substring(4, 2), 16);
                int sub3 = Convert.ToInt32(resData.Substring(6, 2), 16);
                ap.wIPv4Subnet = sub0.ToString() + "." + sub1.ToString() + "." + sub2.ToString() + "." + sub3.ToString();
            }
            catch (Exception)
            {
                log.WriteLine("ER,Convert.ToInt32 ethernet_config.ip_v4_subnet " + resData);
            }

            key = "ethernet_config.ip_v4_gateway";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            try
            {
                // Uses the same layout again. A failure here leaves ap.wIPv4DefaultGateWay as it
                // was and does not stop the remaining keys from being read.
                int gw0 = Convert.ToInt32(resData.Substring(0, 2), 16);
                int gw1 = Convert.ToInt32(resData.Substring(2, 2), 16);
                int gw2 = Convert.ToInt32(resData.Substring(4, 2), 16);
                int gw3 = Convert.ToInt32(resData.Substring(6, 2), 16);
                ap.wIPv4DefaultGateWay = gw0.ToString() + "." + gw1.ToString() + "." + gw2.ToString() + "." + gw3.ToString();
            }
            catch (Exception)
            {
                log.WriteLine("ER,Convert.ToInt32 ethernet_config.ip_v4_gateway " + resData);
            }

            key = "ethernet_config.use_ip_v6";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            // An unrecognised value falls back to IPv6 disabled and is logged.
            switch (resData)
            {
                case "IP_V6_ENABLE": ap.wbIPv6Enable = true; break;
                case "IP_V6_DISABLE": ap.wbIPv6Enable = false; break;
                default:
                    ap.wbIPv6Enable = false;
                    if (resData != "IP_V6_DISABLE")
                    {
                        log.WriteLine("ER, Data " + resData + " Error Set Default for " + key);
                    }
                    break;
            }

            key = "ethernet_config.use_v6_ra";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            // An unrecognised value falls back to router advertisement disabled and is logged.
            switch (resData)
            {
                case "RA_ENABLE": ap.wbIPv6RAEnable = true; break;
                case "RA_DISABLE": ap.wbIPv6RAEnable = false; break;
                default:
                    ap.wbIPv6RAEnable = false;
                    if (resData != "RA_DISABLE")
                    {
                        log.WriteLine("ER, Data " + resData + " Error Set Default for " + key);
                    }
                    break;
            }

            key = "ethernet_config.ip_v6_adr_str";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            // The IPv6 address is stored as the text the controller sent, without any parsing or
            // check.
            ap.wIPv6Address = resData;

            key = "ethernet_config.ip_v6_prefix_len";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            try
            {
                // The prefix length is hex, so "40" becomes 64. Com_EthernetWrite formats it back
                // the same way.
                ap.wIPv6PrefixLength = Convert.ToInt32(resData, 16);
            }
            catch (Exception)
            {
                log.WriteLine("ER,Convert.ToInt32 ethernet_config.ip_v6_prefix_len " + resData);
            }

            key = "ethernet_config.ip_v6_gateway";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            // Like the IPv6 address, the gateway is copied as received text.
            ap.wIPv6DefaultGateway = resData;

            key = "ethernet_config.port0";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            // port0 is stored in ap.wbIPPort2020 and port1 in ap.wbIPPort2021. Unknown values turn
            // the port off.
            switch (resData)
            {
                case "PORT_ENABLE": ap.wbIPPort2020 = true; break;
                case "PORT_DISABLE": ap.wbIPPort2020 = false; break;
                default:
                    ap.wbIPPort2020 = false;
                    if (resData != "PORT_DISABLE")
                    {
                        log.WriteLine("ER, Data " + resData + " Error Set Default for " + key);
                    }
                    break;
            }

            key = "ethernet_config.port1";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            switch (resData)
            {
                case "PORT_ENABLE": ap.wbIPPort2021 = true; break;
                case "PORT_DISABLE": ap.wbIPPort2021 = false; break;
                default:
                    ap.wbIPPort2021 = false;
                    if (resData != "PORT_DISABLE")
                    {
                        log.WriteLine("ER, Data " + resData + " Error Set Default for " + key);
                    }
                    break;
            }

            key = "use_password";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            // Unlike the other switches here, an unknown value defaults to enabled, so the
            // password setting becomes true when the reply cannot be read.
            switch (resData)
            {
                case "PASSWORD_ENABLE": ap.wbPasswordEnabled = true; break;
                case "PASSWORD_DISABLE": ap.wbPasswordEnabled = false; break;
                default:
                    ap.wbPasswordEnabled = true;
                    if (resData != "PASSWORD_ENABLE")
                    {
                        log.WriteLine("ER, Data " + resData + " Error Set Default for " + key);
                    }
                    break;
            }

            return 0;//成功
        }
        /// <summary>
        /// Writes every network field of ap back to the controller in one command and returns the
        /// result of WrcWriteAndCkResponse. use_password is not part of this command;
        /// Com_PasswordWrite sends it separately.
        /// </summary>
        public static async Task<int> Com_EthernetWrite()
        {
            string cStr;
            cStr = "PCcccc0SWRC";
            cStr += "ethernet_config.use_ip_v4=";
            if (ap.wbIPv4Enable == true) cStr += "IP_V4_ENABLE";
            else cStr += "IP_V4_DISABLE";
            cStr += ",ethernet_config.ip_v4_adr=";
            string[] sIn = ap.wIPv4Address.Split('.');
            cStr += string.Format("{0:X02}", int.Parse(sIn[0]));
            cStr += string.Format("{0:X02}", int.Parse(sIn[1]));
            cStr += string.Format("{0:X02}", int.Parse(sIn[2]));
            cStr += string.Format("{0:X02}", int.Parse(sIn[3]));
            cStr += ",ethernet_config.ip_v4_subnet=";
            sIn = ap.wIPv4Subnet.Split('.');
            cStr += string.Format("{0:X02}", int.Parse(sIn[0]));
            cStr += string.Format("{0:X02}", int.Parse(sIn[1]));
            cStr += string.Format("{0:X02}", int.Parse(sIn[2]));
            cStr += string.Format("{0:X02}", int.Parse(sIn[3]));
            cStr += ",ethernet_config.ip_v4_gateway=";
            sIn = ap.wIPv4DefaultGateWay.Split('.');
            cStr += string.Format("{0:X02}", int.Parse(sIn[0]));
            cStr += string.Format("{0:X02}", int.Parse(sIn[1]));
            cStr += string.Format("{0:X02}", int.Parse(sIn[2]));
            cStr += string.Format("{0:X02}", int.Parse(sIn[3]));
            cStr += ",ethernet_config.use_ip_v6=";
            if (ap.wbIPv6Enable == true) cStr += "IP_V6_ENABLE";
            else cStr += "IP_V6_DISABLE";
            cStr += ",ethernet_config.use_v6_ra=";
            if (ap.wbIPv6RAEnable == true) cStr += "RA_ENABLE";
            else cStr += "RA_DISABLE";
            cStr += ",ethernet_config.ip_v6_adr_str=";
            // The IPv6 address and gateway strings are inserted verbatim, so any comma inside them
            // would run into the next key.
            cStr += ap.wIPv6Address;
            cStr += ",ethernet_config.ip_v6_prefix_len=";
            // Formats the prefix length as hex, so 64 becomes "40".
            cStr += string.Format("{0:X02}", ap.wIPv6PrefixLength);
            cStr += ",ethernet_config.ip_v6_gateway=";
            cStr += ap.wIPv6DefaultGateway;
            cStr += ",ethernet_config.port0=";
            if (ap.wbIPPort2020 == true) cStr += "PORT_ENABLE";
            else cStr += "PORT_DISABLE";
            cStr += ",ethernet_config.port1=";
            if (ap.wbIPPort2021 == true) cStr += "PORT_ENABLE";
            else cStr += "PORT_DISABLE";
            cStr += "CKSU\r";
            // The leading comma on each key after the first separates the pairs; the last pair is
            // followed directly by CKSU.
            return await WrcWriteAndCkResponse(cStr, true);
        }

        /// <summary>
        /// Sends the password flag from ap. The password text is added only when the flag is true,
        /// and it is appended as given, with no encoding or escaping.
        /// </summary>
        public static async Task<int> Com_PasswordWrite( string password )
        {
            string cStr;
            cStr = "PCcccc0SWRC";
            cStr += "use_password=";
            if (ap.wbPasswordEnabled == true)
            {
                cStr += "PASSWORD_ENABLE";
                cStr += ",password=" + password;
            }
            else cStr += "PASSWORD_DISABLE";
            cStr += "CKSU\r";
            return await WrcWriteAndCkResponse(cStr, true);
        }

        /// <summary>
        /// Reads the two trigger flags, the run flag and the inter-code timeout. It returns and
        /// handles failures in the same way as Com_EthernetRead.
        /// </summary>
        public static async Task<int> Com_OtherRead()
        {
            string cStr;
            cStr = "PCcccc0SRDC";
            cStr += "use_trg_0,";
            cStr += "use_trg_1,";
            cStr += "use_run,";
            cStr += "inter_code_timeout";
            cStr += "CKSU\r";
            Encoding enc = System.Text.Encoding.GetEncoding("shift_jis");
            byte[] cmd = enc.GetBytes(cStr);
            Communication.Comm_InternalCommandSet(cmd, cStr.Length);
            if (bDmyEnable == true)
            {
                return 0;
            }
            byte[] rStr = await Communication.Comm_Access_Contoroller(cmd, 3000, false);
            if ((rStr.Length == 1) && (rStr[0] == 0))
            {
                return 1;
            }
            string resStr = enc.GetString(rStr);
            // The 4 matches the four keys requested above.
            string[] rKeyAndData = CkResponseKeyAndData(resStr, 4);
            if (rKeyAndData == null)
            {
                return 1;// パラメータ取得失敗　※エラー表示は、CkResponseKeyAndData内で実施済み
            }
            if (resStr.IndexOf("=!01") >= 0)
            {
                log.WriteLine("ER,Response =!01 Data Error");
            }

            string key = "use_trg_0";
            string resData = GetDataFromKeyRDC(key, rKeyAndData);
            // For the trigger and run flags, an unrecognised value defaults to enabled, not
            // disabled.
            switch (resData)
            {
                case "TRG_ENABLE": ap.wbTrg0Active = true; break;
                case "TRG_DISABLE": ap.wbTrg0Active = false; break;
                default:
                    ap.wbTrg0Active = true;
                    if (resData != "TRG_ENABLE")
                    {
                        log.WriteLine("ER, Data " + resData + " Error Set Default for " + key);
                    }
                    break;
            }

            key = "use_trg_1";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            switch (resData)
            {
                case "TRG_ENABLE": ap.wbTrg1Active = true; break;
                case "TRG_DISABLE": ap.wbTrg1Active = false; break;
                default:
                    ap.wbTrg1Active = true;
                    if (resData != "TRG_ENABLE")
                    {
                        log.WriteLine("ER, Data " + resData + " Error Set Default for " + key);
                    }
                    break;
            }

            key = "use_run";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            switch (resData)
            {
                case "RUN_ENABLE": ap.wbRunActive = true; break;
                case "RUN_DISABLE": ap.wbRunActive = false; break;
                default:
                    ap.wbRunActive = true;
                    if (resData != "RUN_ENABLE")
                    {
                        log.WriteLine("ER, Data " + resData + " Error Set Default for " + key);
                    }
                    break;
            }

            key = "inter_code_timeout";
            resData = GetDataFromKeyRDC(key, rKeyAndData);
            try
            {
                // The timeout is hex, so "0A" gives 10. If the conversion fails, the old
                // ap.wCommandByteTimeout is kept.
                ap.wCommandByteTimeout = Convert.ToInt32(resData, 16);
            }
            catch (Exception)
            {
                log.WriteLine("ER,Convert.ToInt32 inter_code_timeout " + resData);
            }

            return 0;//成功
        }

        /// <summary>
        /// Writes only the inter-code timeout, as at least two hex digits. For example, 10 is sent
        /// as "0A".
        /// </summary>
        public static async Task<int> Com_CodeTimeoutWrite()
        {
            string cStr;
            cStr = "PCcccc0SWRC";
            cStr += "inter_code_timeout=";
            cStr += string.Format("{0:X02}", ap.wCommandByteTimeout);
            cStr += "CKSU\r";
            return await WrcWriteAndCkResponse(cStr, true);
        }

        /// <summary>
        /// Writes the two trigger flags and the run flag, taking each from its ap boolean.
        /// </summary>
        public static async Task<int> Com_TrigRunWrite()
        {
            string cStr;
            cStr = "PCcccc0SWRC";
            cStr += "use_trg_0=";
            if (ap.wbTrg0Active == true) cStr += "TRG_ENABLE" + ",";
            else cStr += "TRG_DISABLE" + ",";
            cStr += "use_trg_1=";
            if (ap.wbTrg1Active == true) cStr += "TRG_ENABLE" + ",";
            else cStr += "TRG_DISABLE" + ",";
            cStr += "use_run=";
            if (ap.wbRunActive == true) cStr += "RUN_ENABLE" + ",";
            else cStr += "RUN_DISABLE" + ",";

            // Every value above, including the run value, is followed by a comma, so the command
            // ends with "," right before CKSU.
            cStr += "CKSU\r";
            return await WrcWriteAndCkResponse(cStr, true);
        }

        /// <summary>
        /// Writes the same three flags as Com_TrigRunWrite and adds the inter-code timeout. The
        /// comma after the run value separates it from the timeout key.
        /// </summary>
        public static async Task<int> Com_OtherWrite()
        {
            string cStr;
            cStr = "PCcccc0SWRC";
            cStr += "use_trg_0=";
            if (ap.wbTrg0Active == true) cStr += "TRG_ENABLE" + ",";
            else cStr += "TRG_DISABLE" + ",";
            cStr += "use_trg_1=";
            if (ap.wbTrg1Active == true) cStr += "TRG_ENABLE" + ",";
            else cStr += "TRG_DISABLE" + ",";
            cStr += "use_run=";
            if (ap.wbRunActive == true) cStr += "RUN_ENABLE" + ",";
            else cStr += "RUN_DISABLE" + ",";
            cStr += "inter_code_timeout=";
            cStr += string.Format("{0:X02}", ap.wCommandByteTimeout);
            cStr += "CKSU\r";
            return await WrcWriteAndCkResponse(cStr, true);
        }

        /// <summary>
        /// Reads every parameter group in a fixed order. The first group that returns non-zero
        /// stops the chain, and that value is returned.
        /// </summary>
        public static async Task<int> Com_AllPmRead()
        {
            int ret = 0;
            ret = await Com_AntBaseRead();
            if (ret == 0)
            {
                ret = await Com_AntUHFRead();
            }
            if (ret == 0)
            {
                ret = await Com_AntCompatiRead();
            }
            if (ret == 0)
            {
                ret = await Com_RS232CRead();
            }
            if (ret == 0)
            {
                ret = await Com_RS422Read();
            }
            if (ret == 0)
            {
                ret = await Com_EthernetRead();
            }
            if (ret == 0)
            {
                ret = await Com_OtherRead();
            }
            if (ret == 0)
            {
                // The copy into bkap happens only when all seven reads succeeded, so a partial
                // read never replaces the previous snapshot.
                PmDeepCopy(ap, ref bkap);
            }
            return ret;
        }
        /// <summary>
        /// Writes the parameter groups in the same order as Com_AllPmRead and stops at the first
        /// failure. Groups before the failing one stay written. Unlike the read chain, it copies
        /// nothing into bkap.
        /// </summary>
        public static async Task<int> Com_AllPmWrite()
        {
            int ret = 0;
            ret = await Com_AntBaseWrite();
            if (ret == 0)
            {
                ret = await Com_AntUHFWrite(true, true);
            }
            if (ret == 0)
            {
                ret = await Com_AntCompatiWrite();
            }
            if (ret == 0)
            {
                ret = await Com_RS232CWrite();
            }
            if (ret == 0)
            {
                ret = await Com_RS422Write();
            }
            if (ret == 0)
            {
                ret = await Com_EthernetWrite();
            }
            if (ret == 0)
            {
                ret = await Com_OtherWrite();
            }
            return ret;
        }
        /// <summary>
        /// Sends the date/time string exactly as the caller gives it. It passes false to
        /// WrcWriteAndCkResponse, where the parameter group writes pass true.
        /// </summary>
        public static async Task<int> Com_DateTimeWrite(string strDateTime)
        {
            string cStr;


            cStr = "PCcccc0SWRC";
            cStr += "date=";
            cStr += strDateTime;
            cStr += "CKSU\r";
            return await WrcWriteAndCkResponse(cStr, false);
        }
        /// <summary>
        /// Reads the serial number into ap.rbSER. It has no "=!01" check, and any data text
        /// returned for the key is stored as is.
        /// </summary>
        public static async Task<int> Com_SerialNoRead()
        {
            string cStr;
            cStr = "PCcccc0SRDC";
            cStr += "serial_number";
            cStr += "CKSU\r";
            Encoding enc = System.Text.Encoding.GetEncoding("shift_jis");
            byte[] cmd = enc.GetBytes(cStr);
            Communication.Comm_InternalCommandSet(cmd, cStr.Length);
            if (bDmyEnable == true)
            {
                return 0;
            }
            byte[] rStr = await Communication.Comm_Access_Contoroller(cmd, 3000, false);
            if ((rStr.Length == 1) && (rStr[0] == 0))
            {
                return 1;
            }
            string resStr = enc.GetString(rStr);
            // A single key is requested, so the expected count is 1.
            string[] rKeyAndData = CkResponseKeyAndData(resStr, 1);
            if (rKeyAndData == null)
            {
                return 1;// パラメータ取得失敗　※エラー表示は、CkResponseKeyAndData内で実施済み
            }

            string key = "serial_number";
            string resData = GetDataFromKeyRDC(key, rKeyAndData);
            ap.rbSER = resData;

            return 0;//成功
        }

        /// <summary>
        /// Writes the caller's serial number string unchanged and, like the date write, passes
        /// false to WrcWriteAndCkResponse.
        /// </summary>
        public static async Task<int> Com_SerialNoWrite(string strSerialNo)
        {
            string cStr;
            cStr = "PCcccc0SWRC";
            cStr += "serial_number=";
            cStr += strSerialNo;
            cStr += "CKSU\r";
            return await WrcWriteAndCkResponse(cStr, false);
        }

        /// <summary>
        /// 制御の中断
        /// </summary>
        /// <returns>true : 成功、 false : 失敗</returns>
        public static async Task<bool> RDWT_Control_Pause()
        {
            // 文字コードを取得する
            Encoding enc = Encoding.GetEncoding("shift_jis");

            // The result starts as true and is cleared only by the two checks below.
            bool bRet = true;

            // This command carries no keys; it ends with "0", and RDWT_Control_Continue sends the
            // same text ending with "1".
            string cStr = "PCcccc0SMRW0";
            cStr += "CKSU\r";
            byte[] cmd = enc.GetBytes(cStr);
            Communication.Comm_InternalCommandSet(cmd, cStr.Length);

            try
            {
                // 制御の中断
                byte[] rStr = await Communication.Comm_Access_Contoroller(cmd, 8000, false);
                // The lone-zero-byte failure reply gives false. rStr[0] is read before the length
                // test, so an empty reply throws instead, and the catch below handles it.
                if ((rStr[0] == 0) && (rStr.Length == 1))
                {
                    bRet = false;
                }
                else
                {
                    // Otherwise the bytes at offsets 11 and 12 must both be ASCII '0' (0x30) for
                    // the call to count as successful.
                    if ((rStr[11] == 0x30) && (rStr[12] == 0x30))
                    {
                    }
                    else
                    {
                        bRet = false;
                    }
                }
            }
            catch
            {
            }
            // Any exception inside the try, such as a reply shorter than 13 bytes, is swallowed
            // and leaves the result at true. Callers in this file ignore this return value.
            return bRet;
        }

        /// <summary>
        /// 制御の再開
        /// </summary>
        /// <returns>true : 成功、 false : 失敗</returns>
        public static async Task<bool> RDWT_Control_Continue()
        {
            // 文字コードを取得する
            Encoding enc = Encoding.GetEncoding("shift_jis");

            bool bRet = true;

            // This sends the resume command and checks the reply the same way as the pause, with a
            // 3000 ms timeout instead of 8000 ms.
            string cStr = "PCcccc0SMRW1";
            cStr += "CKSU\r";
            byte[] cmd = enc.GetBytes(cStr);
            Communication.Comm_InternalCommandSet(cmd, cStr.Length);

            try
            {
                // 制御の再開
                byte[] rStr = await Communication.Comm_Access_Contoroller(cmd, 3000, false);
                // As in the pause, a lone zero byte gives false and an empty reply is absorbed by
                // the catch.
                if ((rStr[0] == 0) && (rStr.Length == 1))
                {
                    bRet = false;
                }
                else
                {
                    if ((rStr[11] == 0x30) && (rStr[12] == 0x30))
                    {
                    }
                    else
                    {
                        bRet = false;
                    }
                }
            }
            catch
            {
            }
            // The result is true unless one of the two checks failed; exceptions also leave it
            // true.
            return bRet;
        }

        /// <summary>
        /// PM値書き込みブロック1とブロック2を纏めて書き込む
        /// </summary>
        /// <param name="antennaPort">アンテナポートNo(0～1)</param>
        /// <returns>0:成功, それ以外：失敗</returns>
        public static async Task<int> RDWT_ConnectionSettings_Initialization(int antennaPort)
        {
            // Slot i holds 0 when write step i succeeded and 1 when it failed; there are eight
            // steps in all.
            int[] ret = new int[8];

            // 制御を中断する
            await RDWT_Control_Pause();

            // ブロック２の書き込み -- まずはブロック2から（失敗した時用にブロック1には有効情報を変更しない）
            ret[0] = ((await RDWT_ConnectionSettings_WriteBlock2(antennaPort) == true) ? 0 : 1);

            // ブロック１の書き込み -- ブロック1を書き換えると、この時点からRWを参照する
            ret[1] = ((await RDWT_ConnectionSettings_WriteBlock1(antennaPort) == true) ? 0 : 1);

            // 現在値を更新する
            rap.rwOM = EmOM.Time;           // 運用モード
            // These rap values are assigned right before the index-0 Block3 write. The index-1
            // write further down gets a different set.
            rap.rwOV = 0xffffffff;          // ホールド時間
            rap.rwOSD = 0;                  // ストップディレイ
            rap.rwRC = 65535;               // 繰り返し回数

            // 運用設定　RW -> PC書き込みブロック3
            ret[2] = ((await RDWT_OperationSettings_WriteBlock3(antennaPort, 0) == true) ? 0 : 1);

            // 現在値を更新する
            rap.rwOM = EmOM.Cycle;          // 運用モード
            // The second Block3 write uses index 1 with cycle mode and counts of 1.
            rap.rwOV = 1;                  // ホールド時間
            rap.rwOSD = 0;                  // ストップディレイ
            rap.rwRC = 1;                  // 繰り返し回数

            ret[3] = ((await RDWT_OperationSettings_WriteBlock3(antennaPort, 1) == true) ? 0 : 1);

            // 現在値を更新する
            rap.rwMask = false;             // マスク

            // 運用設定　RW -> PC書き込みブロック4
            ret[4] = ((await RDWT_OperationSettings_WriteBlock4(antennaPort, 0) == true) ? 0 : 1);
            // Both Block4 writes use the same rap.rwMask value, false, and differ only in their
            // index argument.
            ret[5] = ((await RDWT_OperationSettings_WriteBlock4(antennaPort, 1) == true) ? 0 : 1);


            // 運用設定　RW -> PC書き込みブロック5
            rap.rwSEL = EmSEL.AllTag00;
            // Indexes 0 and 1 of Block5 share these values except the flag target. Index 0 is
            // written with A_B, and index 1 with A after the change below.
            rap.rwSesFlag = EmSesFlag.S0;
            rap.rwFlagTarget = EmFlagTarget.A_B;
            rap.rwQValue = EmQValue.Q00;
            rap.rwQueryAdjust = EmQueryAdjust.Static;
            ret[6] = ((await RDWT_OperationSettings_WriteBlock5(antennaPort, 0) == true) ? 0 : 1);

            // 現在値を更新する
            rap.rwFlagTarget = EmFlagTarget.A;
            ret[7] = ((await RDWT_OperationSettings_WriteBlock5(antennaPort, 1) == true) ? 0 : 1);

            // 制御を再開する
            await RDWT_Control_Continue();

            // 失敗数を数える
            int NGnum = 0;
            // The loop counts failed steps, so the result runs from 0, when all steps succeeded,
            // to 8. The pause and continue results are not counted.
            for (int i = 0; i < 8; i++)
            {
                if (ret[i] != 0)
                    NGnum++;
            }
            return NGnum;
        }

        /// <summary>
        /// リーダライタから暫定値の読み出し
        /// </summary>
        /// <returns>true : 成功、 false : 失敗</returns>
        public static async Task<bool> RDWT_OperationSettings_Read(int antennaPort)
        {
            // The result comes only from the block 2 read. The pause and continue outcomes do not
            // affect it.
            bool flg = true;

            // 制御を中断する
            await RDWT_Control_Pause();

            // ブロック2の読出し
            flg = await RDWT_OperationSettings_ReadBlock2(antennaPort);

            // 制御を再開する
            await RDWT_Control_Continue();
            return flg;
        }

        /// <summary>
        /// リーダライタへ暫定値の書き込み
        /// </summary>
        /// <returns>true : 成功、 false : 失敗</returns>
        public static async Task<bool> RDWT_OperationSettings_Write(int antennaPort)
        {

            // The result comes only from the block 2 write. The controller is resumed even when
            // that write fails.
            bool flg = true;

            // 制御を中断する
            await RDWT_Control_Pause();

            // ブロック2の書き込み
            flg = await RDWT_OperationSettings_WriteBlock2(antennaPort);

            // 制御を再開する
            await RDWT_Control_Continue();
            return flg;
        }
        /// <summary>
        /// ブロック0の読出し
        /// </summary>
        /// <param name="antennaPort">アンテナポートNo(0～1)</param>
        /// <returns>true : 成功、 false : 失敗</returns>
        public static async Task<bool> RDWT_ConnectionSettings_ReadBlock0(int antennaPort)
        {
            // 文字コードを取得する
            Encoding enc = Encoding.GetEncoding("shift_jis");

            // 返り値
            bool bRet = true;

            // タイムアウト時間
            int timeOut = 500;

            // ステーションNo.
            int iStn = 0;
            // Only ports 0 and 1 pick a stored station number. Any other port keeps station 0.
            if (antennaPort == 0)
            {
                iStn = rap.wStationAnt0;
            }
            else if(antennaPort == 1)
            {
                iStn = rap.wStationAnt1;
            }

            try
            {
                // 送信文字列
                string cStr = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");
                // The inner frame is "::", the station in upper-case hex with no padding, and a
                // fixed block 0 request. For station 1 it starts "::10?D0". The checksum and a
                // carriage return are appended after it.
                string cStr2 = "::" + (iStn.ToString("X")) + "0?D0*000000100H";
                string cStr3 = Communication.CalculateSumCheck(cStr2, 3, cStr2.Length);
                cStr2 = cStr2 + cStr3 + "\r";
                // The inner frame's length, including its checksum and CR, goes in front of it as
                // four hex digits. For example, 21 characters becomes "0015". The timeout 500 was
                // added earlier as "01F4".
                string cStr4 = (cStr2.Length).ToString("X4");
                cStr += cStr4;
                cStr += cStr2;
                cStr += "CKSU\r";
                byte[] cmd = enc.GetBytes(cStr);
                Communication.Comm_InternalCommandSet(cmd, cStr.Length);

                byte[] rStr = await Communication.Comm_Access_Contoroller(cmd, 3000, false);

                // 文字列を取得する
                string dispOut = enc.GetString(rStr);

                // デバイス名称・バージョンを取得する
                string strDeviceModel = dispOut.Substring(17, dispOut.Length - 18 - 5);

                // The substring above skips the first 17 characters and drops the last 6. For a
                // 60-character reply it keeps characters 17 through 53; a reply shorter than 23
                // characters throws. The remaining text is split at carriage returns with empty
                // lines dropped.
                string[] retOutBuf = strDeviceModel.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);

                // The first line after the wrapper has to be the acknowledge "::" + station in hex
                // + "0$" plus its checksum. The data is taken from the second line.
                string ack = "::" + iStn.ToString("X") + "0$";
                ack += Communication.CalculateSumCheck(ack, 3, ack.Length);
                if (retOutBuf[0] == ack)
                {
                    // The 16 data characters start at offset 18 of the second line, so that line
                    // needs at least 34 characters; otherwise the catch returns false.
                    strDeviceModel = retOutBuf[1].Substring(18, 16);
                }
                else
                {
                    return false;
                }
                string Val1 = "";
                string Val2 = "";
                // The first eight characters become the name and the next eight the version, each
                // passed through binary2String.
                Val1 = binary2String(strDeviceModel.Substring(0, 8));
                Val2 = binary2String(strDeviceModel.Substring(8, 8));
                rap.rwName = Val1;
                rap.rwVersion = Val2;
                // rwName and rwVersion always get the values. The per-port copy goes to rwName0
                // for port 0 and to rwName1 for every other port number.
                if (antennaPort == 0)
                {
                    rap.rwName0 = Val1;
                }
                else
                {
                    rap.rwName1 = Val1;
                }
            }
            catch (Exception)
            {
                // Any failure while building the request or parsing the reply ends as false. This
                // method never sends pause or continue.
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// ブロック1の読出し
        /// </summary>
        /// <param name="antennaPort">アンテナポートNo(0～1)</param>
        /// <returns>true : 成功、 false : 失敗</returns>
        private static async Task<bool> RDWT_ConnectionSettings_ReadBlock1(int antennaPort)
        {
            // 文字コードを取得する
            Encoding enc = Encoding.GetEncoding("shift_jis");

            // 返り値
            bool bRet = true;

            // タイムアウト時間
            int timeOut = 500;

            // ステーションNo.
            int iStn = 0;
            // The station number chosen here addresses the request and builds the expected ack. It
            // must be read before the parsing below overwrites it with the value returned by the
            // reader.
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
                // 制御の中断
                string cStr = "PCcccc0SMRW0";
                // If the pause reply is the failure marker, the result becomes false but the block
                // read still goes ahead.
                cStr += "CKSU\r";
                byte[] cmd0 = enc.GetBytes(cStr);
                Communication.Comm_InternalCommandSet(cmd0, cStr.Length);
                byte[] rStr = await Communication.Comm_Access_Contoroller(cmd0, 3000, false);
                if ((rStr[0] == 0) && (rStr.Length == 1))
                {
                    bRet = false;
                }

                // 送信文字列
                cStr = "PCcccc0SCRW" + antennaPort.ToString() + timeOut.ToString("X4");
                // This frame differs from the block 0 request only in the fixed text after "?D0*".
                string cStr2 = "::" + (iStn.ToString("X")) + "0?D0*100000100H";
                string cStr3 = Communication.CalculateSumCheck(cStr2, 3, cStr2.Length);
                cStr2 = cStr2 + cStr3 + "\r";
                string cStr4 = (cStr2.Length).ToString("X4");
                cStr += cStr4;
                cStr += cStr2;
                cStr += "CKSU\r";
                byte[] cmd = enc.GetBytes(cStr);
                Communication.Comm_InternalCommandSet(cmd, cStr.Length);

                // ブロック1の読出し
                rStr = await Communication.Comm_Access_Contoroller(cmd, 3000, false);

                // 文字列を取得する
                string dispOut = enc.GetString(rStr);

                // 接続設定を取得する
                string strDeviceModel = dispOut.Substring(17, dispOut.Length - 18 - 5);

                string[] retOutBuf = strDeviceModel.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);

                // 応答(受付)は要求と同じ局番で返る
                string ack = "::" + iStn.ToString("X") + "0$";
                ack += Communication.CalculateSumCheck(ack, 3, ack.Length);
                // If the ack does not match, the method resumes control before returning false.
                if (retOutBuf[0] == ack)
                {
                    // Seven two-character fields, 14 characters in all, are taken from offset 18
                    // of the second line.
                    strDeviceModel = retOutBuf[1].Substring(18, 7 * 2);
                }
                else
                {
                    await RDWT_Control_Continue();
                    return false;
                }
                // The fields are pushed in reply order and popped in reverse, so Val1 ends up as
                // characters 0-1 and Val7 as characters 12-13.
                Stack<string> multi = new Stack<string>();
                for (int i = 0; i < 14; i += 2)
                {
                    multi.Push(strDeviceModel[i].ToString() + strDeviceModel[i + 1].ToString());
                }
                string Val1 = "";
                string Val2 = "";
                string Val3 = "";
                string Val4 = "";
                string Val5 = "";
                string Val6 = "";
                string Val7 = "";
                // For example, "04010100000001" gives Val1 "04", Val2 "01", Val3 "01", Val4..Val6
                // "00" and Val7 "01". That means 115200 baud, 8 data bits, even parity, one stop
                // bit, four-wire, terminated, and station 1.
                Val7 = multi.Pop();
                Val6 = multi.Pop();
                Val5 = multi.Pop();
                Val4 = multi.Pop();
                Val3 = multi.Pop();
                Val2 = multi.Pop();
                Val1 = multi.Pop();
                // Each switch has no default case, so an unknown code leaves that rap field
                // unchanged. A port other than 0 or 1 changes no field at all.
                if (antennaPort == 0)
                {
                    switch (Val1)
                    {   /*Baud Rate */
                        case "00":
                            rap.wBaudRateAnt0 = EmBaudRate.BaudRate9600;
                            break;
                        case "01":
                            rap.wBaudRateAnt0 = EmBaudRate.BaudRate19200;
                            break;
                        case "02":
                            rap.wBaudRateAnt0 = EmBaudRate.BaudRate38400;
                            break;
                        case "03":
                            rap.wBaudRateAnt0 = EmBaudRate.BaudRate57600;
                            break;
                        case "04":
                            rap.wBaudRateAnt0 = EmBaudRate.BaudRate115200;
                            break;
                        case "05":
                            rap.wBaudRateAnt0 = EmBaudRate.BaudRate230400;
                            break;
                    }
                    switch (Val2)
                    {   /*Data bit*/
                        case "00":
                            rap.wDataBitsAnt0 = EmDataBits.DataBits7;
                            break;
                        case "01":
                            rap.wDataBitsAnt0 = EmDataBits.DataBits8;
                            break;
                    }
                    switch (Val3)
                    {   /*Parity*/
                        case "00":
                            rap.wParityAnt0 = Parity.None;
                            break;
                        case "01":
                            rap.wParityAnt0 = Parity.Even;
                            break;
                        case "02":
                            rap.wParityAnt0 = Parity.Odd;
                            break;
                    }
                    switch (Val4)
                    {   /*Stop bit*/
                        case "00":
                            rap.wStopBitsAnt0 = StopBits.One;
                            break;
                        case "01":
                            rap.wStopBitsAnt0 = StopBits.Two;
                            break;
                    }
                    switch (Val5)
                    {   /*422 wire*/
                        // Both "00" and "01" map to four-wire; only "02" selects two-wire.
                        case "00":
                            rap.wWires422Ant0 = Em422Wires.FourWire;
                            break;
                        case "01":
                            rap.wWires422Ant0 = Em422Wires.FourWire;
                            break;
                        case "02":
                            rap.wWires422Ant0 = Em422Wires.TwoWire;
                            break;
                    }
                    switch (Val6)
                    {   /*Termination*/
                        case "00":
                            rap.wTRAnt0 = EmTerminationResistance.Terminated;
                            break;
                        case "01":
                            rap.wTRAnt0 = EmTerminationResistance.NotTerminated;
                            break;
                    }
                    // The station field is hex, so "1F" gives 31. A value that is not hex throws,
                    // which sends Continue from the catch and returns false.
                    rap.wStationAnt0 = Convert.ToInt32(Val7, 16);
                }
                else if(antennaPort == 1)
                {
                    // This is the same mapping as for port 0, written to the Ant1 fields.
                    switch (Val1)
                    {   /*Baud Rate */
                        case "00":
                            rap.wBaudRateAnt1 = EmBaudRate.BaudRate9600;
                            break;
                        case "01":
                            rap.wBaudRateAnt1 = EmBaudRate.BaudRate19200;
                            break;
                        case "02":
                            rap.wBaudRateAnt1 = EmBaudRate.BaudRate38400;
                            break;
                        case "03":
                            rap.wBaudRateAnt1 = EmBaudRate.BaudRate57600;
                            break;
                        case "04":
                            rap.wBaudRateAnt1 = EmBaudRate.BaudRate115200;
                            break;
                        case "05":
                            rap.wBaudRateAnt1 = EmBaudRate.BaudRate230400;
                            break;
                    }
                    switch (Val2)
                    {   /*Data bit*/
                        case "00":
                            rap.wDataBitsAnt1 = EmDataBits.DataBits7;
                            break;
                        case "01":
                            rap.wDataBitsAnt1 = EmDataBits.DataBits8;
                            break;
                    }
                    switch (Val3)
                    {   /*Parity*/
                        case "00":
                            rap.wParityAnt1 = Parity.None;
                            break;
                        case "01":
                            rap.wParityAnt1 = Parity.Even;
                            break;
                        case "02":
                            rap.wParityAnt1 = Parity.Odd;
                            break;
                    }
                    switch (Val4)
                    {   /*Stop bit*/
                        case "00":
                            rap.wStopBitsAnt1 = StopBits.One;
                            break;
                        case "01":
                            rap.wStopBitsAnt1 = StopBits.Two;
                            break;
                    }
                    switch (Val5)
                    {   /*422 wire*/
                        case "00":
                            rap.wWires422Ant1 = Em422Wires.FourWire;
                            break;
                        case "01":
                            rap.wWires422Ant1 = Em422Wires.FourWire;
                            break;
                        case "02":
                            rap.wWires422Ant1 = Em422Wires.TwoWire;
                            break;
                    }
                    switch (Val6)
                    {   /*Termination*/
                        case "00":
                            rap.wTRAnt1 = EmTerminationResistance.Terminated;
                            break;
                        case "01":
                            rap.wTRAnt1 = EmTerminationResistance.NotTerminated;
                            break;
                    }
                    // The station value is hex. A non-hex value throws, and the catch below sends
                    // continue and returns false.
                    rap.wStationAnt1 = Convert.ToInt32(Val7, 16);
                }

                // 制御の再開
                cStr = "PCcccc0SMRW1";
                // The resume is sent inline. A failure-marker reply makes the result false, but
                // the parsed values stay in rap.
                cStr += "CKSU\r";
                byte[] cmd2 = enc.GetBytes(cStr);
                Communication.Comm_InternalCommandSet(cmd2, cStr.Length);
                rStr = await Communication.Comm_Access_Contoroller(cmd2, 3000, false);
                if ((rStr[0] == 0) && (rStr.Length == 1))
                {
                    bRet = false;
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the inline resume, leads to a second resume
                // attempt through RDWT_Control_Continue.
                bRet = false;
                await RDWT_Control_Continue();
            }

            return bRet;
        }

    }
}
