/*
 * Converts the serial-port settings held in the shared ap object to and from the key=value command
 * text exchanged with a controller. It covers two UHF antenna ports, a pair of antenna
 * compatibility address blocks, an RS-232C port and an RS-422 port. Write methods map each ap
 * field to a token, join the pairs with commas between a write prefix and the CKSU\r tail, and
 * pass the string to WrcWriteAndCkResponse. Read methods send a list of keys with a read prefix,
 * encode it as Shift_JIS, and call Comm_InternalCommandSet and then Comm_Access_Contoroller. They
 * split the reply with CkResponseKeyAndData and store each value back into ap, so the token tables
 * of each compatibility, RS-232C and RS-422 read/write pair must stay in step.
 */
using System;
using System.Text;
using System.Resources;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Controls;

using System.IO.Ports;


using System.Net.Sockets;
using System.Windows.Threading;


using DS60MUComm;

#pragma warning disable 1591

namespace DS60MUApp
{
    internal partial class SysPm
    {
        // ANT
        public static async Task<int> Com_AntUHFWrite(bool bAnt0, bool bAnt1)
        {
            // Builds a single write command for the UHF antenna ports chosen by bAnt0 and bAnt1,
            // taking every value from the ap members with the Ant0 or Ant1 suffix. Each chosen
            // port adds eight key=value pairs under uhf_com_config0 or uhf_com_config1. When both
            // flags are false, the command is still sent with nothing between the prefix and the
            // tail.
            string strCommand;

            // Every write command in this class starts with this prefix, while the read methods
            // use the SRDC form instead.
            strCommand = "PCcccc0SWRC";

            if (bAnt0)
            {
                strCommand += "uhf_com_config0.data_len=";
                // Each switch here stacks a default label on one case, so any enum value without
                // its own case is sent as that case's token; for data length, every value other
                // than DataBits7 goes out as DATA_BIT_8.
                switch (ap.wDataBitsAnt0)
                {
                    case EmDataBits.DataBits7:
                        strCommand += "DATA_BIT_7,";
                        break;
                    default:
                    case EmDataBits.DataBits8:
                        strCommand += "DATA_BIT_8,";
                        break;
                }

                strCommand += "uhf_com_config0.parity=";
                // Parity values with no token of their own, such as Mark and Space, are sent as
                // PARITY_NONE.
                switch (ap.wParityAnt0)
                {
                    default:
                    case Parity.None:
                        strCommand += "PARITY_NONE,";
                        break;
                    case Parity.Odd:
                        strCommand += "PARITY_ODD,";
                        break;
                    case Parity.Even:
                        strCommand += "PARITY_EVEN,";
                        break;
                }

                strCommand += "uhf_com_config0.stop_bit=";
                // StopBits.None and StopBits.OnePointFive have no token and are sent as
                // STOP_BIT_1.
                switch (ap.wStopBitsAnt0)
                {
                    default:
                    case StopBits.One:
                        strCommand += "STOP_BIT_1,";
                        break;
                    case StopBits.Two:
                        strCommand += "STOP_BIT_2,";
                        break;
                }

                strCommand += "uhf_com_config0.sta_num=";
                // X02 writes the station number as upper-case hex with at least two digits: 5
                // gives "05", 26 gives "1A" and 300 gives "12C", since it pads but never cuts. No
                // comma follows here because the next append begins with one.
                strCommand += ap.wStationAnt0.ToString("X02");
                strCommand += ",uhf_com_config0.baudrate=";
                // Rates without a case of their own, such as 300 to 4800, are written as
                // BPS_115200 for the antenna ports, while the RS-232C and RS-422 writers fall back
                // to BPS_9600.
                switch (ap.wBaudRateAnt0)
                {
                    case EmBaudRate.BaudRate9600:
                        strCommand += "BPS_9600,";
                        break;
                    case EmBaudRate.BaudRate19200:
                        strCommand += "BPS_19200,";
                        break;
                    case EmBaudRate.BaudRate38400:
                        strCommand += "BPS_38400,";
                        break;
                    case EmBaudRate.BaudRate57600:
                        strCommand += "BPS_57600,";
                        break;
                    default:
                    case EmBaudRate.BaudRate115200:
                        strCommand += "BPS_115200,";
                        break;
                    case EmBaudRate.BaudRate230400:
                        strCommand += "BPS_230400,";
                        break;
                    case EmBaudRate.BaudRate460800:
                        strCommand += "BPS_460800,";
                        break;
                    case EmBaudRate.BaudRate921600:
                        strCommand += "BPS_921600,";
                        break;
                }

                strCommand += "uhf_com_config0.line_mode=";
                // Only FourWire yields LINE_MODE_4; every other Em422Wires value is sent as
                // two-wire.
                switch (ap.wWires422Ant0)
                {
                    default:
                    case Em422Wires.TwoWire:
                        strCommand += "LINE_MODE_2,";
                        break;
                    case Em422Wires.FourWire:
                        strCommand += "LINE_MODE_4,";
                        break;
                }

                strCommand += "uhf_com_config0.terminator=";
                // Any termination value other than NotTerminated is sent as enabled, so a new enum
                // member would also count as enabled.
                if (ap.wTRAnt0 != EmTerminationResistance.NotTerminated)
                {
                    strCommand += "TERMINATOR_ENABLE,";
                }
                else
                {
                    strCommand += "TERMINATOR_DISABLE,";
                }

                strCommand += "uhf_com_config0.resp_send=";
                // resp_send is the last pair of the port-0 block and has no trailing comma, so
                // this block can also end the command when port 1 is not written.
                switch (ap.wResMethAnt0) //add 2017/01/29
                {
                    default:
                    case EmResponseMethod.AutoResponseMethod:
                        strCommand += "RESP_SEND_AUTO";
                        break;
                    case EmResponseMethod.ResponseRequestMethod:
                        strCommand += "RESP_SEND_ON_REQUEST";
                        break;
                }
            }

            if (bAnt1)
            {
                // The comma goes in only when the port-0 block came first, which keeps exactly one
                // separator between the blocks and none after the prefix; with bAnt0 false and
                // bAnt1 true, the prefix runs straight into uhf_com_config1.data_len=.
                if (bAnt0)
                {
                    strCommand += ",";
                }

                // The port-1 block matches port 0 field for field but reads the Ant1 members, so a
                // change to one block's tokens needs the same change in the other.
                strCommand += "uhf_com_config1.data_len=";
                switch (ap.wDataBitsAnt1)
                {
                    case EmDataBits.DataBits7:
                        strCommand += "DATA_BIT_7,";
                        break;
                    default:
                    case EmDataBits.DataBits8:
                        strCommand += "DATA_BIT_8,";
                        break;
                }

                strCommand += "uhf_com_config1.parity=";
                switch (ap.wParityAnt1)
                {
                    default:
                    case Parity.None:
                        strCommand += "PARITY_NONE,";
                        break;
                    case Parity.Odd:
                        strCommand += "PARITY_ODD,";
                        break;
                    case Parity.Even:
                        strCommand += "PARITY_EVEN,";
                        break;
                }

                strCommand += "uhf_com_config1.stop_bit=";
                switch (ap.wStopBitsAnt1)
                {
                    default:
                    case StopBits.One:
                        strCommand += "STOP_BIT_1,";
                        break;
                    case StopBits.Two:
                        strCommand += "STOP_BIT_2,";
                        break;
                }

                strCommand += "uhf_com_config1.sta_num=";
                strCommand += ap.wStationAnt1.ToString("X02");
                strCommand += ",uhf_com_config1.baudrate=";
                switch (ap.wBaudRateAnt1)
                {
                    case EmBaudRate.BaudRate9600:
                        strCommand += "BPS_9600,";
                        break;
                    case EmBaudRate.BaudRate19200:
                        strCommand += "BPS_19200,";
                        break;
                    case EmBaudRate.BaudRate38400:
                        strCommand += "BPS_38400,";
                        break;
                    case EmBaudRate.BaudRate57600:
                        strCommand += "BPS_57600,";
                        break;
                    default:
                    case EmBaudRate.BaudRate115200:
                        strCommand += "BPS_115200,";
                        break;
                    case EmBaudRate.BaudRate230400:
                        strCommand += "BPS_230400,";
                        break;
                    case EmBaudRate.BaudRate460800:
                        strCommand += "BPS_460800,";
                        break;
                    case EmBaudRate.BaudRate921600:
                        strCommand += "BPS_921600,";
                        break;
                }

                strCommand += "uhf_com_config1.line_mode=";
                switch (ap.wWires422Ant1)
                {
                    default:
                    case Em422Wires.TwoWire:
                        strCommand += "LINE_MODE_2,";
                        break;
                    case Em422Wires.FourWire:
                        strCommand += "LINE_MODE_4,";
                        break;
                }

                strCommand += "uhf_com_config1.terminator=";
                if (ap.wTRAnt1 != EmTerminationResistance.NotTerminated)
                {
                    strCommand += "TERMINATOR_ENABLE,";
                }
                else
                {
                    strCommand += "TERMINATOR_DISABLE,";
                }

                strCommand += "uhf_com_config1.resp_send=";
                switch (ap.wResMethAnt1) //add 2017/01/29
                {
                    default:
                    case EmResponseMethod.AutoResponseMethod:
                        strCommand += "RESP_SEND_AUTO";
                        break;
                    case EmResponseMethod.ResponseRequestMethod:
                        strCommand += "RESP_SEND_ON_REQUEST";
                        break;
                }
            }

            // Every command built in this class ends with this tail, including the carriage
            // return.
            strCommand += "CKSU\r";

            //add 2017/08/16 v129r1
            return await WrcWriteAndCkResponse(strCommand);
        }
        public static async Task<int> Com_AntCompatiRead()
        {
            // Loads the ID code address and the signed address offset of both compatibility
            // configurations into ap.wAnt0Addr, wAnt0OffAddr, wAnt1Addr and wAnt1OffAddr. It
            // returns 1 when the exchange gives back a lone zero byte or CkResponseKeyAndData
            // rejects the reply, and 0 otherwise.
            Encoding enc = Encoding.GetEncoding("shift_jis");

            // ANT COMPATI READ
            string strCommand;

            strCommand = "PCcccc0SRDC";

            // The keys are joined by commas with none after the last one, and the count of 4
            // passed to CkResponseKeyAndData below matches them, so adding a key means changing
            // both.
            strCommand += "micro_uhf_compati_config0.id_code_adr,";
              strCommand += "micro_uhf_compati_config0.adr_offset,";
              strCommand += "micro_uhf_compati_config1.id_code_adr,";
              strCommand += "micro_uhf_compati_config1.adr_offset";

            strCommand += "CKSU\r";

            // Shift_JIS encodes the command and decodes the reply. The command text is plain
            // ASCII, so strCommand.Length is also the byte length of Cmd passed with it.
            byte[] Cmd = enc.GetBytes(strCommand);
            //Modify 2009.12.21
            Communication.Comm_InternalCommandSet(Cmd, strCommand.Length);

            // With bDmyEnable set, the method returns 0 just after Comm_InternalCommandSet, with
            // no controller exchange and no change to ap.
            if (bDmyEnable) { return 0; } //2014/02/25 Del for 通常DMY時
            byte[] bytResponse = await Communication.Comm_Access_Contoroller(Cmd);
            // A reply of exactly one zero byte is checked before any decoding and turns into a
            // return of 1.
            if (bytResponse.Length == 1 && bytResponse[0] == 0x00)
            {// 通信未確立
                return 1;
            }
            string strResponse = enc.GetString(bytResponse);

            // A null result returns 1 before any ap field is assigned, so a rejected reply leaves
            // every setting as it was.
            string[] strArray = CkResponseKeyAndData(strResponse, 4);
            if (strArray == null)
            {
                return 1;
            }

            // 2009.12.24
            if (strResponse.IndexOf("=!01") >= 0) // ! マーク付き
            {
                log.WriteLine("ER,Response =!01 Data Error");
            }

            // micro_uhf_compati_config0.id_code_adr
            string wk1 = GetDataFromKeyRDC("micro_uhf_compati_config0.id_code_adr", strArray);
            // The address is parsed as hex; if the conversion throws, the error is logged and
            // ap.wAnt0Addr keeps its earlier value.
            try { ap.wAnt0Addr = Convert.ToInt32(wk1, 16); }
            catch (Exception) { log.WriteLine("ER,Convert.ToInt32 micro_uhf_compati_config0.id_code_adr " + wk1); }
            // micro_uhf_compati_config0.adr_offset
            wk1 = GetDataFromKeyRDC("micro_uhf_compati_config0.adr_offset", strArray);
            // An empty offset value skips the whole step, which also avoids indexing wk1[0] on an
            // empty string.
            if (wk1 != "")
            {
                int wk = 1;
                if (wk1[0] == '-') wk = -1;
                // The first character is always dropped as the sign, matching the writer, which
                // always emits '+' or '-'. For example, "-012C" gives wk = -1 and 0x012C = 300, so
                // the offset becomes -300, and "+0040" gives 64. A value with no sign loses its
                // first digit.
                try { ap.wAnt0OffAddr = Convert.ToInt32(wk1.Substring(1), 16) * wk; }
                catch (Exception) { log.WriteLine("ER,Convert.ToInt32 micro_uhf_compati_config0.adr_offset " + wk1); }
            }
            // micro_uhf_compati_config1.id_code_adr
            wk1 = GetDataFromKeyRDC("micro_uhf_compati_config1.id_code_adr", strArray);
            try { ap.wAnt1Addr = Convert.ToInt32(wk1, 16); }
            catch (Exception) { log.WriteLine("ER,Convert.ToInt32 micro_uhf_compati_config1.id_code_adr " + wk1); }
            // micro_uhf_compati_config1.adr_offset
            wk1 = GetDataFromKeyRDC("micro_uhf_compati_config1.adr_offset", strArray);
            if (wk1 != "")
            {
                int wk = 1;
                if (wk1[0] == '-') wk = -1;
                // Only the four characters after the sign are parsed here. A value shorter than
                // five characters makes Substring throw, which is caught and logged with
                // ap.wAnt1OffAddr unchanged, and any digits beyond four are ignored.
                try { ap.wAnt1OffAddr = Convert.ToInt32(wk1.Substring(1,4), 16) * wk; }
                catch (Exception) { log.WriteLine("ER,Convert.ToInt32 micro_uhf_compati_config1.adr_offset " + wk1); }
            }

            // 0 is returned even when some conversions above failed and were only logged.
            return 0;
        }
        public static async Task<int> Com_AntCompatiWrite()
        {
            // ANT COMPATI WRITE
            string strCommand;

            // Writes the same four values that Com_AntCompatiRead loads, so a read, an edit of ap
            // and a write carry them back in the same form.
            strCommand = "PCcccc0SWRC";

            strCommand += "micro_uhf_compati_config0.id_code_adr=";
            // The address is written in hex with at least two digits, so 0x3F becomes "3F" and 0x5
            // becomes "05".
            strCommand += ap.wAnt0Addr.ToString("X02");
            strCommand += ",micro_uhf_compati_config0.adr_offset=";
            int wk1 = ap.wAnt0OffAddr;
            // The offset is written as an explicit sign followed by its magnitude because the
            // reader strips exactly one leading sign character: -300 becomes "-" and then 300,
            // while zero and positive values get "+".
            if (wk1 < 0) { strCommand += "-"; wk1 *= -1; }
            else { strCommand += "+"; }
            // X04 pads the magnitude to at least four hex digits, so 300 becomes "012C" and 64
            // becomes "0040", giving "-012C" and "+0040"; longer magnitudes are not cut.
            strCommand += wk1.ToString("X04");

            strCommand += ",micro_uhf_compati_config1.id_code_adr=";
            strCommand += ap.wAnt1Addr.ToString("X02");
            strCommand += ",micro_uhf_compati_config1.adr_offset=";
            wk1 = ap.wAnt1OffAddr;
            if (wk1 < 0) { strCommand += "-"; wk1 *= -1; }
            else { strCommand += "+"; }
            strCommand += wk1.ToString("X04");

            strCommand += "CKSU\r";

            //add 2017/08/16 v129r1
            return await WrcWriteAndCkResponse(strCommand);
        }
        public static async Task<int> Com_RS232CRead()
        {
            // RS232C READ
            string strCommand;

            // Reads data length, parity, stop bits, baud rate and flow control of the RS-232C port
            // into the ap members ending in 232c. It uses the same exchange and return rules as
            // Com_AntCompatiRead.
            strCommand = "PCcccc0SRDC";

            strCommand += "rs_232c_config.data_len,";
            strCommand += "rs_232c_config.parity,";
            strCommand += "rs_232c_config.stop_bit,";
            strCommand += "rs_232c_config.baud_rate,";
            strCommand += "rs_232c_config.flow_control";

            strCommand += "CKSU\r";

            Encoding enc = Encoding.GetEncoding("shift_jis");

            byte[] Cmd = enc.GetBytes(strCommand);
            //Modify 2009.12.21
            Communication.Comm_InternalCommandSet(Cmd, strCommand.Length);

            if (bDmyEnable) { return 0; } //2014/02/25 Del for 通常DMY時
            byte[] bytResponse = await Communication.Comm_Access_Contoroller(Cmd);
            if (bytResponse.Length == 1 && bytResponse[0] == 0x00)
            {// 通信未確立
                return 1;
            }
            string strResponse = enc.GetString(bytResponse);

            // The count of 5 matches the five keys listed above.
            string[] strArray = CkResponseKeyAndData(strResponse, 5);
            if (strArray == null)
            {
                return 1;
            }

            // 2009.12.24
            if (strResponse.IndexOf("=!01") >= 0) // ! マーク付き
            {
                log.WriteLine("ER,Response =!01 Data Error");
            }

            // DataBits
            string strKey = "rs_232c_config.data_len";
            string strData = GetDataFromKeyRDC(strKey, strArray);
            // DATA_BIT_7 and DATA_BIT_8 map directly. Any other token, including an empty one,
            // reaches the else branch, which sets DataBits7 and logs it, although the writer's
            // fallback for an unknown enum value is DATA_BIT_8.
            if (strData == "DATA_BIT_7")
            {
                ap.wDataBits232c = EmDataBits.DataBits7;
            }
            else if (strData == "DATA_BIT_8")
            {
                ap.wDataBits232c = EmDataBits.DataBits8;
            }
            else
            {
                ap.wDataBits232c = EmDataBits.DataBits7;
                if (strData != "DATA_BIT_7")
                {
                    log.WriteLine("ER, Data " + strData + " Error Set Default for " + strKey);
                }
            }

            // Parity
            strKey = "rs_232c_config.parity";
            strData = GetDataFromKeyRDC(strKey, strArray);

            // Only the three parity tokens are recognised; anything else is stored as Parity.None
            // and logged.
            if (strData == "PARITY_NONE")
            {
                ap.wParity232c = Parity.None;
            }
            else if (strData == "PARITY_ODD")
            {
                ap.wParity232c = Parity.Odd;
            }
            else if (strData == "PARITY_EVEN")
            {
                ap.wParity232c = Parity.Even;
            }
            else
            {
                ap.wParity232c = Parity.None;
                if (strData != "PARITY_NONE")
                {
                    log.WriteLine("ER, Data " + strData + " Error Set Default for " + strKey);
                }
            }

            // StopBits
            strKey = "rs_232c_config.stop_bit";
            strData = GetDataFromKeyRDC(strKey, strArray);

            // Unknown stop-bit tokens are stored as StopBits.One and logged.
            if (strData == "STOP_BIT_1")
            {
                ap.wStopBits232c = StopBits.One;
            }
            else if (strData == "STOP_BIT_2")
            {
                ap.wStopBits232c = StopBits.Two;
            }
            else
            {
                ap.wStopBits232c = StopBits.One;
                if (strData != "STOP_BIT_1")
                {
                    log.WriteLine("ER, Data " + strData + " Error Set Default for " + strKey);
                }
            }

            // BaudRate
            strKey = "rs_232c_config.baud_rate";
            strData = GetDataFromKeyRDC(strKey, strArray);
            // Only BPS_300 through BPS_230400 have cases. BPS_9600 falls to the default label and
            // is stored without a log entry, while any other token, for example BPS_460800, is
            // also stored as 9600 but logged.
            switch (strData)
            {
                case "BPS_300":
                    ap.wBaudRate232c = EmBaudRate.BaudRate300;
                    break;
                case "BPS_600":
                    ap.wBaudRate232c = EmBaudRate.BaudRate600;
                    break;
                case "BPS_1200":
                    ap.wBaudRate232c = EmBaudRate.BaudRate1200;
                    break;
                case "BPS_2400":
                    ap.wBaudRate232c = EmBaudRate.BaudRate2400;
                    break;
                case "BPS_4800":
                    ap.wBaudRate232c = EmBaudRate.BaudRate4800;
                    break;
                default:
                    ap.wBaudRate232c = EmBaudRate.BaudRate9600;
                    if (strData != "BPS_9600")
                    {
                        log.WriteLine("ER, Data " + strData + " Error Set Default for " + strKey);
                    }
                    break;
                case "BPS_19200":
                    ap.wBaudRate232c = EmBaudRate.BaudRate19200;
                    break;
                case "BPS_38400":
                    ap.wBaudRate232c = EmBaudRate.BaudRate38400;
                    break;
                case "BPS_57600":
                    ap.wBaudRate232c = EmBaudRate.BaudRate57600;
                    break;
                case "BPS_115200":
                    ap.wBaudRate232c = EmBaudRate.BaudRate115200;
                    break;
                case "BPS_230400":
                    ap.wBaudRate232c = EmBaudRate.BaudRate230400;
                    break;
            }

            // Handshake
            strKey = "rs_232c_config.flow_control";
            strData = GetDataFromKeyRDC(strKey, strArray);

            // FLOW_CONTROL_HARDWARE maps to RequestToSend. Every other token ends as
            // Handshake.None and is logged, apart from FLOW_CONTROL_OFF.
            if (strData == "FLOW_CONTROL_OFF")
            {
                ap.wHandshake232c = Handshake.None;
            }
            else if (strData == "FLOW_CONTROL_HARDWARE")
            {
                ap.wHandshake232c = Handshake.RequestToSend;
            }
            else
            {
                ap.wHandshake232c = Handshake.None;
                if (strData != "FLOW_CONTROL_OFF")
                {
                    log.WriteLine("ER, Data " + strData + " Error Set Default for " + strKey);
                }
            }

            // As in the other reads, tokens that fell back to a default still lead to a return of
            // 0.
            return 0;
        }
        public static async Task<int> Com_RS232CWrite()
        {
            // Turns the ap members ending in 232c into a single write command, using the tokens
            // that Com_RS232CRead accepts, in the same order as its keys.
            string strCommand;

            strCommand = "PCcccc0SWRC";

            strCommand += "rs_232c_config.data_len=";
            // Every data-bit value other than DataBits7 is written as DATA_BIT_8.
            switch (ap.wDataBits232c)
            {
                case EmDataBits.DataBits7:
                    strCommand += "DATA_BIT_7,";
                    break;
                default:
                case EmDataBits.DataBits8:
                    strCommand += "DATA_BIT_8,";
                    break;
            }

            strCommand += "rs_232c_config.parity=";
            switch (ap.wParity232c)
            {
                default:
                case Parity.None:
                    strCommand += "PARITY_NONE,";
                    break;
                case Parity.Odd:
                    strCommand += "PARITY_ODD,";
                    break;
                case Parity.Even:
                    strCommand += "PARITY_EVEN,";
                    break;
            }

            strCommand += "rs_232c_config.stop_bit=";
            switch (ap.wStopBits232c)
            {
                default:
                case StopBits.One:
                    strCommand += "STOP_BIT_1,";
                    break;
                case StopBits.Two:
                    strCommand += "STOP_BIT_2,";
                    break;
            }

            strCommand += "rs_232c_config.baud_rate=";
            // This table has no case for 460800 or 921600, so those rates, like any other unlisted
            // value, are written as BPS_9600.
            switch (ap.wBaudRate232c)
            {
                case EmBaudRate.BaudRate300:
                    strCommand += "BPS_300,";
                    break;
                case EmBaudRate.BaudRate600:
                    strCommand += "BPS_600,";
                    break;
                case EmBaudRate.BaudRate1200:
                    strCommand += "BPS_1200,";
                    break;
                case EmBaudRate.BaudRate2400:
                    strCommand += "BPS_2400,";
                    break;
                case EmBaudRate.BaudRate4800:
                    strCommand += "BPS_4800,";
                    break;
                default:
                case EmBaudRate.BaudRate9600:
                    strCommand += "BPS_9600,";
                    break;
                case EmBaudRate.BaudRate19200:
                    strCommand += "BPS_19200,";
                    break;
                case EmBaudRate.BaudRate38400:
                    strCommand += "BPS_38400,";
                    break;
                case EmBaudRate.BaudRate57600:
                    strCommand += "BPS_57600,";
                    break;
                case EmBaudRate.BaudRate115200:
                    strCommand += "BPS_115200,";
                    break;
                case EmBaudRate.BaudRate230400:
                    strCommand += "BPS_230400,";
                    break;
            }

            strCommand += "rs_232c_config.flow_control=";
            // XOnXOff and RequestToSendXOnXOff have no token and are sent as FLOW_CONTROL_OFF.
            // This is the last pair, so it has no trailing comma before the tail.
            switch (ap.wHandshake232c)
            {
                default:
                case Handshake.None:
                    strCommand += "FLOW_CONTROL_OFF";
                    break;
                case Handshake.RequestToSend:
                    strCommand += "FLOW_CONTROL_HARDWARE";
                    break;
            }

            strCommand += "CKSU\r";

            //add 2017/08/16 v129r1
            return await WrcWriteAndCkResponse(strCommand);
        }
        public static async Task<int> Com_RS422Read()
        {
            // Reads the seven RS-422 settings. The key sta_num has no rs422_config prefix, and its
            // value goes to ap.wStationNo, not to a member ending in 422.
            string strCommand;

            strCommand = "PCcccc0SRDC";

            strCommand += "rs422_config.data_len,";
            strCommand += "rs422_config.parity,";
            strCommand += "rs422_config.stop_bit,";
            strCommand += "sta_num,";
            strCommand += "rs422_config.baud_rate,";
            strCommand += "rs422_config.line_mode,";
            strCommand += "rs422_config.terminator";

            strCommand += "CKSU\r";

            Encoding enc = Encoding.GetEncoding("shift_jis");

            byte[] Cmd = enc.GetBytes(strCommand);
            //Modify 2009.12.21
            Communication.Comm_InternalCommandSet(Cmd, strCommand.Length);

            if (bDmyEnable) { return 0; } //2014/02/25 Del for 通常DMY時
            byte[] bytResponse = await Communication.Comm_Access_Contoroller(Cmd);
            if (bytResponse.Length == 1 && bytResponse[0] == 0x00)
            {// 通信未確立
                return 1;
            }
            string strResponse = enc.GetString(bytResponse);

            // The count of 7 matches the seven keys listed above.
            string[] strArray = CkResponseKeyAndData(strResponse, 7);
            if (strArray == null)
            {
                return 1;
            }

            // 2009.12.24
            if (strResponse.IndexOf("=!01") >= 0) // ! マーク付き
            {
                log.WriteLine("ER,Response =!01 Data Error");
            }

            // DataBits
            string strKey = "rs422_config.data_len";
            string strData = GetDataFromKeyRDC(strKey, strArray);
            // Unknown data-length tokens fall back to DataBits7 and are logged, the same as in the
            // RS-232C read.
            if (strData == "DATA_BIT_7")
            {
                ap.wDataBits422 = EmDataBits.DataBits7;
            }
            else if (strData == "DATA_BIT_8")
            {
                ap.wDataBits422 = EmDataBits.DataBits8;
            }
            else
            {
                ap.wDataBits422 = EmDataBits.DataBits7;
                if (strData != "DATA_BIT_7")
                {
                    log.WriteLine("ER, Data " + strData + " Error Set Default for " + strKey);
                }
            }

            // Parity
            strKey = "rs422_config.parity";
            strData = GetDataFromKeyRDC(strKey, strArray);

            if (strData == "PARITY_NONE")
            {
                ap.wParity422 = Parity.None;
            }
            else if (strData == "PARITY_ODD")
            {
                ap.wParity422 = Parity.Odd;
            }
            else if (strData == "PARITY_EVEN")
            {
                ap.wParity422 = Parity.Even;
            }
            else
            {
                ap.wParity422 = Parity.None;
                if (strData != "PARITY_NONE")
                {
                    log.WriteLine("ER, Data " + strData + " Error Set Default for " + strKey);
                }
            }

            // StopBits
            strKey = "rs422_config.stop_bit";
            strData = GetDataFromKeyRDC(strKey, strArray);

            if (strData == "STOP_BIT_1")
            {
                ap.wStopBits422 = StopBits.One;
            }
            else if (strData == "STOP_BIT_2")
            {
                ap.wStopBits422 = StopBits.Two;
            }
            else
            {
                ap.wStopBits422 = StopBits.One;
                if (strData != "STOP_BIT_1")
                {
                    log.WriteLine("ER, Data " + strData + " Error Set Default for " + strKey);
                }
            }

            // StationNo
            strKey = "sta_num";
            strData = GetDataFromKeyRDC(strKey, strArray);
            // The station number is parsed as hex; a failed conversion is logged and the earlier
            // ap.wStationNo is kept.
            try { ap.wStationNo = Convert.ToInt32(strData, 16); }
            catch (Exception) { log.WriteLine("ER,Convert.ToInt32 sta_num " + strData); }

            // BaudRate
            strKey = "rs422_config.baud_rate";
            strData = GetDataFromKeyRDC(strKey, strArray);
            // Unlike the RS-232C table, this one also accepts BPS_460800 and BPS_921600; any
            // unrecognised token is stored as 9600 and logged, while BPS_9600 itself gives no log
            // entry.
            switch (strData)
            {
                case "BPS_300":
                    ap.wBaudRate422 = EmBaudRate.BaudRate300;
                    break;
                case "BPS_600":
                    ap.wBaudRate422 = EmBaudRate.BaudRate600;
                    break;
                case "BPS_1200":
                    ap.wBaudRate422 = EmBaudRate.BaudRate1200;
                    break;
                case "BPS_2400":
                    ap.wBaudRate422 = EmBaudRate.BaudRate2400;
                    break;
                case "BPS_4800":
                    ap.wBaudRate422 = EmBaudRate.BaudRate4800;
                    break;
                default:
                    ap.wBaudRate422 = EmBaudRate.BaudRate9600;
                    if (strData != "BPS_9600")
                    {
                        log.WriteLine("ER, Data " + strData + " Error Set Default for " + strKey);
                    }
                    break;
                case "BPS_19200":
                    ap.wBaudRate422 = EmBaudRate.BaudRate19200;
                    break;
                case "BPS_38400":
                    ap.wBaudRate422 = EmBaudRate.BaudRate38400;
                    break;
                case "BPS_57600":
                    ap.wBaudRate422 = EmBaudRate.BaudRate57600;
                    break;
                case "BPS_115200":
                    ap.wBaudRate422 = EmBaudRate.BaudRate115200;
                    break;
                case "BPS_230400":
                    ap.wBaudRate422 = EmBaudRate.BaudRate230400;
                    break;
                case "BPS_460800":
                    ap.wBaudRate422 = EmBaudRate.BaudRate460800;
                    break;
                case "BPS_921600":
                    ap.wBaudRate422 = EmBaudRate.BaudRate921600;
                    break;
            }

            // Wires
            strKey = "rs422_config.line_mode";
            strData = GetDataFromKeyRDC(strKey, strArray);

            // Unknown line-mode tokens fall back to TwoWire and are logged.
            if (strData == "LINE_MODE_2")
            {
                ap.wWires422 = Em422Wires.TwoWire;
            }
            else if (strData == "LINE_MODE_4")
            {
                ap.wWires422 = Em422Wires.FourWire;
            }
            else
            {
                ap.wWires422 = Em422Wires.TwoWire;
                if (strData != "LINE_MODE_2")
                {
                    log.WriteLine("ER, Data " + strData + " Error Set Default for " + strKey);
                }
            }

            // Ter
            strKey = "rs422_config.terminator";
            strData = GetDataFromKeyRDC(strKey, strArray);

            // An unknown terminator token falls back to Terminated, not NotTerminated, and is
            // logged.
            if (strData == "TERMINATOR_ENABLE")
            {
                ap.wTR422 = EmTerminationResistance.Terminated;
            }
            else if (strData == "TERMINATOR_DISABLE")
            {
                ap.wTR422 = EmTerminationResistance.NotTerminated;
            }
            else
            {
                ap.wTR422 = EmTerminationResistance.Terminated;
                if (strData != "TERMINATOR_ENABLE")
                {
                    log.WriteLine("ER, Data " + strData + " Error Set Default for " + strKey);
                }
            }

            // Reaching this point returns 0 whether or not any value fell back to a default.
            return 0;
        }
        public static async Task<int> Com_RS422Write()
        {
            // Writes the seven RS-422 pairs in the same order as Com_RS422Read asks for its keys,
            // with sta_num taken from ap.wStationNo.
            string strCommand;

            strCommand = "PCcccc0SWRC";

            strCommand += "rs422_config.data_len=";
            switch (ap.wDataBits422)
            {
                case EmDataBits.DataBits7:
                    strCommand += "DATA_BIT_7,";
                    break;
                default:
                case EmDataBits.DataBits8:
                    strCommand += "DATA_BIT_8,";
                    break;
            }

            strCommand += "rs422_config.parity=";
            switch (ap.wParity422)
            {
                default:
                case Parity.None:
                    strCommand += "PARITY_NONE,";
                    break;
                case Parity.Odd:
                    strCommand += "PARITY_ODD,";
                    break;
                case Parity.Even:
                    strCommand += "PARITY_EVEN,";
                    break;
            }

            strCommand += "rs422_config.stop_bit=";
            switch (ap.wStopBits422)
            {
                default:
                case StopBits.One:
                    strCommand += "STOP_BIT_1,";
                    break;
                case StopBits.Two:
                    strCommand += "STOP_BIT_2,";
                    break;
            }

            strCommand += "sta_num=";
            // The station number is written in hex with at least two digits, so 10 becomes "0A";
            // the comma is added at the start of the next append.
            strCommand += ap.wStationNo.ToString("X02");

            strCommand += ",rs422_config.baud_rate=";
            // Unlisted rate values fall back to BPS_9600; 460800 and 921600 have their own cases
            // here.
            switch (ap.wBaudRate422)
            {
                case EmBaudRate.BaudRate300:
                    strCommand += "BPS_300,";
                    break;
                case EmBaudRate.BaudRate600:
                    strCommand += "BPS_600,";
                    break;
                case EmBaudRate.BaudRate1200:
                    strCommand += "BPS_1200,";
                    break;
                case EmBaudRate.BaudRate2400:
                    strCommand += "BPS_2400,";
                    break;
                case EmBaudRate.BaudRate4800:
                    strCommand += "BPS_4800,";
                    break;
                default:
                case EmBaudRate.BaudRate9600:
                    strCommand += "BPS_9600,";
                    break;
                case EmBaudRate.BaudRate19200:
                    strCommand += "BPS_19200,";
                    break;
                case EmBaudRate.BaudRate38400:
                    strCommand += "BPS_38400,";
                    break;
                case EmBaudRate.BaudRate57600:
                    strCommand += "BPS_57600,";
                    break;
                case EmBaudRate.BaudRate115200:
                    strCommand += "BPS_115200,";
                    break;
                case EmBaudRate.BaudRate230400:
                    strCommand += "BPS_230400,";
                    break;
                case EmBaudRate.BaudRate460800:
                    strCommand += "BPS_460800,";
                    break;
                case EmBaudRate.BaudRate921600:
                    strCommand += "BPS_921600,";
                    break;
            }

            strCommand += "rs422_config.line_mode=";
            switch (ap.wWires422)
            {
                default:
                case Em422Wires.TwoWire:
                    strCommand += "LINE_MODE_2,";
                    break;
                case Em422Wires.FourWire:
                    strCommand += "LINE_MODE_4,";
                    break;
            }

            strCommand += "rs422_config.terminator=";
            // Any value other than NotTerminated is written as enabled. This is the last pair, so
            // no comma comes before the tail.
            if (ap.wTR422 != EmTerminationResistance.NotTerminated)
            {
                strCommand += "TERMINATOR_ENABLE";
            }
            else
            {
                strCommand += "TERMINATOR_DISABLE";
            }

            strCommand += "CKSU\r";

            //add 2017/08/16 v129r1
            return await WrcWriteAndCkResponse(strCommand);
        }
    }
}
