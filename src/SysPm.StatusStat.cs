/*
 * Sends a status request to the controller and copies each key's value from the reply into the
 * shared rap settings object. Comm_S_Status_STAT builds the command text, encodes it in Shift_JIS,
 * registers it with Comm_InternalCommandSet, then awaits Comm_Access_Contoroller for the reply
 * bytes. CkResponseKeyAndData splits the decoded reply, and GetDataFromKey reads each field, which
 * is then mapped from a code string to an enum, a bool or an int, or stored as text. It depends on
 * the class-level flags bDmyEnable and bOpened, and it writes to rap and log, which it shares with
 * the rest of SysPm.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.IO.Ports;
using System.Windows.Interop;
using System.Xml.Serialization;
using System.Windows;
using System.Management;


namespace DS60MUApp
{
    internal partial class SysPm
    {
        // 接続確認処理
        public static async Task<bool> Comm_S_Status_STAT()
        {
            string strCommand;
            // With the dummy flag set the method reports success at once without sending anything,
            // so rap keeps whatever values it already holds.
            if(bDmyEnable == true)
                return true;

            // When the port is not open the method returns false before building a command; every
            // early return up to the CkResponseKeyAndData check leaves rap untouched.
            if(bOpened == false )
                return false;
            // 通信確認処理
            strCommand = "PCcccc0SSTS";
            // The request is the fixed header, then the STAT keyword, then the CKSU field ending
            // in a carriage return.
            strCommand += "STAT";	// LOAD要求コマンド
            strCommand += "CKSU\r";	// チェックサム
            // Shift_JIS encodes both the outgoing command and the reply; because the command is
            // plain ASCII, its character count passed below equals the byte length of sendcommand.
            System.Text.Encoding ec = System.Text.Encoding.GetEncoding("Shift_JIS");
            // コントローラーステータスLOADコマンド実行
            byte[] sendcommand = ec.GetBytes(strCommand);
            // The command is registered here before the access call, and the length argument is
            // the string length rather than the array length.
            DS60MUComm.Communication.Comm_InternalCommandSet(sendcommand, strCommand.Length);
            // The method awaits the reply here; 3000 and false are passed through as given.
            byte[] bReceive = await DS60MUComm.Communication.Comm_Access_Contoroller(sendcommand, 3000, false);

            // A reply of exactly one zero byte is read as no answer, and the method gives up
            // before decoding anything.
            if (bReceive.Length == 1 && bReceive[0] == 0x00)
                return false;

            string strData;
            // The whole reply is decoded with the same encoding as the command.
            strData = ec.GetString(bReceive);

                       // Ｂ．引数データ(CKSUを除くデータ部)から、各KEYに対応するDATA値を識別してください。
            string[] strResult;
            // CkResponseKeyAndData gets the decoded text and the number 67; a null result ends the
            // call with false before any rap field is written, so rap is only changed by a reply
            // that gets past this check.
            strResult = CkResponseKeyAndData(strData, 67);
            if (strResult == null)
                return false;

            // 電源供給モード
           string strPowerSupply;
            // From here on every field is looked up by key, and any value outside the listed
            // codes, including a missing one, falls to the else branch. For PS only "1" selects
            // USB; anything else selects 24 V.
            strPowerSupply = GetDataFromKey("PS", strResult);
            if (strPowerSupply != "1")
            {
                rap.rbPS = EmPS.PS_24V;
            }
            else
            {
                rap.rbPS = EmPS.PS_USB;
            }

            // 動作モード
            string strAuthMain;
            // "1" gives compatibility mode; every other value gives standard mode.
            strAuthMain = GetDataFromKey("OP", strResult);
            if (strAuthMain != "1")
            {
                rap.wOpeMode = EmOpeMode.StandardMode;
            }
            else
            {
                rap.wOpeMode = EmOpeMode.CompatibilityMode;
            }

            // 局番
            strAuthMain = GetDataFromKey("STA", strResult);
            try
            {
                // The station number is hex text, so "1F" becomes 31; if parsing throws, only a
                // log line is written, wStationNo keeps its earlier value and the method goes on.
                rap.wStationNo = Convert.ToInt32(strAuthMain, 16);
            }
            catch (Exception e)
            {
                log.WriteLine("ER,Exception STA Value");
            }

            // Antenna or RFIDreader
            strAuthMain = GetDataFromKey("CA0", strResult);
            // CA0 codes: "1" is the microwave antenna, "2" the UHF reader, anything else not
            // connected.
            if (strAuthMain == "1")
            {
                rap.wAnt0 = EmAntenna.RFIDAntennaMicroWave;
            }
            else if (strAuthMain == "2")
            {
                rap.wAnt0 = EmAntenna.RFIDReaderUHF;
            }
            else
            {
                rap.wAnt0 = EmAntenna.NotConnected;
            }

           // AM0 codes "1" to "3" pick the UHF modes; all other values, "0" included, fall back to
           // microwave communication.
           strAuthMain = GetDataFromKey("AM0", strResult);
            if (strAuthMain == "1")
            {
                rap.wAnt0Mode = EmAntMode.UHFConversionCommunication;
            }
            else if (strAuthMain == "2")
            {
                rap.wAnt0Mode = EmAntMode.UHFDirectCommunication;
            }
            else if (strAuthMain == "3")
            {
                rap.wAnt0Mode = EmAntMode.MicrowaveUHFCombinedCommunication;
            }
            else
            {
                rap.wAnt0Mode = EmAntMode.MicrowaveCommunication;
            }

            // Same mapping as CA0, applied to the second antenna slot.
            strAuthMain = GetDataFromKey("CA1", strResult);
            if (strAuthMain == "1")
            {
                rap.wAnt1 = EmAntenna.RFIDAntennaMicroWave;
            }
            else if (strAuthMain == "2")
            {
                rap.wAnt1 = EmAntenna.RFIDReaderUHF;
            }
            else
            {
                rap.wAnt1 = EmAntenna.NotConnected;
            }

           // Same mapping as AM0, applied to the second antenna.
           strAuthMain = GetDataFromKey("AM1", strResult);
            if (strAuthMain == "1")
            {
                rap.wAnt1Mode = EmAntMode.UHFConversionCommunication;
            }
            else if (strAuthMain == "2")
            {
                rap.wAnt1Mode = EmAntMode.UHFDirectCommunication;
            }
            else if (strAuthMain == "3")
            {
                rap.wAnt1Mode = EmAntMode.MicrowaveUHFCombinedCommunication;
            }
            else
            {
                rap.wAnt1Mode = EmAntMode.MicrowaveCommunication;
            }

           // The two trigger inputs and the run output are true only for the exact text "1".
           strAuthMain = GetDataFromKey("INTRG0", strResult);
            if (strAuthMain != "1")
            {
                rap.wbTrg0Active = false;
            }
            else
            {
                rap.wbTrg0Active = true;
            }

            strAuthMain = GetDataFromKey("INTRG1", strResult);
            if (strAuthMain != "1")
            {
                rap.wbTrg1Active = false;
            }
            else
            {
                rap.wbTrg1Active = true;
            }

            strAuthMain = GetDataFromKey("OUTRUN", strResult);
            if (strAuthMain != "1")
            {
                rap.wbRunActive = false;
            }
            else
            {
                rap.wbRunActive = true;
            }

            // バージョン情報 
            string strVersion;
            // Version, security data versions, MAC and serial number are copied as text without
            // checks, so whatever GetDataFromKey returns lands in rap unchanged.
            strVersion = GetDataFromKey("VER", strResult);
            rap.rbVER = strVersion;

            // セキュリティデータ バージョン情報 
            strVersion = GetDataFromKey("PRMV", strResult);
            rap.rbPRMV = strVersion;

            // 認証方式サポート情報 セキュリティデータ バージョン情報 
            strVersion = GetDataFromKey("PRCV", strResult);
            rap.rbPRCV = strVersion;

            // MACアドレス
            string strMacAddress;
            strMacAddress = GetDataFromKey("MAC", strResult);
            rap.rbMAC = strMacAddress;

            // 機体SERIAL No
            string strSerialNo;
            strSerialNo = GetDataFromKey("SER", strResult);
            rap.rbSER = strSerialNo;
            //--------DS-60MU用-------------------------------------------------------------
            strPowerSupply = GetDataFromKey("PS0", strResult);
            // strPowerSupply is reused for the per-antenna external power flags, which are on only
            // for "1".
            if (strPowerSupply != "1")
            {
                rap.wbExtPwAnt0 = false;
            }
            else
            {
                rap.wbExtPwAnt0 = true;
            }
            
            // IF0 codes: "1" is RS422, "2" and "3" are the two Ethernet ports, anything else is
            // RS232C.
            strAuthMain = GetDataFromKey("IF0", strResult);
           if (strAuthMain == "1")
            {
                rap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS422;
            }
            else if (strAuthMain == "2")
            {
                rap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort0;
            }
            else if (strAuthMain == "3")
            {
                rap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort1;
            }
            else
            {
                rap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS232C;
            }

            strPowerSupply = GetDataFromKey("PS1", strResult);
            if (strPowerSupply != "1")
            {
                rap.wbExtPwAnt1 = false;
            }
            else
            {
                rap.wbExtPwAnt1 = true;
            }
            // Same interface mapping as IF0, applied to the second antenna.
            strAuthMain = GetDataFromKey("IF1", strResult);
            if (strAuthMain == "1")
            {
                rap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS422;
            }
            else if (strAuthMain == "2")
            {
                rap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort0;
            }
            else if (strAuthMain == "3")
            {
                rap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.EthernetPort1;
            }
            else
            {
                rap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS232C;
            }

            // COM codes "1" to "3" choose residence, registration or antenna scan; any other value
            // gives on-demand execution.
            strAuthMain = GetDataFromKey("COM", strResult);
            if (strAuthMain == "1")
            {
                rap.wComMeth = EmComMeth.CommandResidence;
            }
            else if (strAuthMain == "2")
            {
                rap.wComMeth = EmComMeth.CommandRegistration;
            }
            else if (strAuthMain == "3")
            {
                rap.wComMeth = EmComMeth.AntennaScan;
            }
            else
            {
                rap.wComMeth = EmComMeth.OnDemandExecutionMethod;
            }

            // Only "1" selects the response request method; everything else is auto response.
            strAuthMain = GetDataFromKey("RES", strResult);
           if (strAuthMain != "1")
            {
                rap.wRespMeth = EmResponseMethod.AutoResponseMethod;
            }
            else
            {
                rap.wRespMeth = EmResponseMethod.ResponseRequestMethod;
            }

            // The compatibility interface is RS422 for "1" and RS232C otherwise.
            strAuthMain = GetDataFromKey("CMPTIF", strResult);
            if (strAuthMain != "1")
            {
                rap.wCMPTIF = EmCMPTIF.RS232C;
            }
            else
            {
                rap.wCMPTIF = EmCMPTIF.RS422;
            }
            //------------------------------------------------------------------------------
            //  RFIDリーダーインターフェイス
           strAuthMain = GetDataFromKey("UHFP0DL", strResult);
            // The UHFP0 keys set the serial settings for the reader on antenna 0; data length is 8
            // bits for "1" and 7 bits otherwise.
            if (strAuthMain != "1")
            {
                rap.wDataBitsAnt0 = EmDataBits.DataBits7;
            }
            else
            {
                rap.wDataBitsAnt0 = EmDataBits.DataBits8;
            }

           strAuthMain = GetDataFromKey("UHFP0PR", strResult);
           // Parity codes: "1" odd, "2" none, anything else even; the same mapping is repeated for
           // every port below.
           if (strAuthMain == "1")
            {
                rap.wParityAnt0 = Parity.Odd;
            }
            else if (strAuthMain == "2")
            {
                rap.wParityAnt0 = Parity.None;
            }
            else
            {
                rap.wParityAnt0 = Parity.Even;
            }

           strAuthMain = GetDataFromKey("UHFP0SB", strResult);
           // Stop bits are two for "1" and one otherwise.
           if (strAuthMain != "1")
            {
                rap.wStopBitsAnt0 = StopBits.One;
            }
            else
            {
                rap.wStopBitsAnt0 = StopBits.Two;
            }

           strAuthMain = GetDataFromKey("UHFP0ST", strResult);
            try
            {
                // Hex parse as for STA; a failure is logged and leaves wStationAnt0 unchanged.
                rap.wStationAnt0 = Convert.ToInt32(strAuthMain, 16);
            }
            catch (Exception e)
            {
                log.WriteLine("ER,Exception UHFP0ST Value");
            }

           strAuthMain = GetDataFromKey("UHFP0BR", strResult);
            // Reader baud codes start at "5" for 9600 and step up to "10" for 230400; an unknown
            // code gives 9600, unlike the 232C and 422 tables below, which give 300. Matching is
            // on exact text, so "05" does not match "5".
            if (strAuthMain == "5")
            {
                rap.wBaudRateAnt0 = EmBaudRate.BaudRate9600;
            }
            else if (strAuthMain == "6")
            {
                rap.wBaudRateAnt0 = EmBaudRate.BaudRate19200;
            }
            else if (strAuthMain == "7")
            {
                rap.wBaudRateAnt0 = EmBaudRate.BaudRate38400;
            }
            else if (strAuthMain == "8")
            {
                rap.wBaudRateAnt0 = EmBaudRate.BaudRate57600;
            }
            else if (strAuthMain == "9")
            {
                rap.wBaudRateAnt0 = EmBaudRate.BaudRate115200;
            }
            else if (strAuthMain == "10")
            {
                rap.wBaudRateAnt0 = EmBaudRate.BaudRate230400;
            }
            else
            {
                rap.wBaudRateAnt0 = EmBaudRate.BaudRate9600;
            }

            strAuthMain = GetDataFromKey("UHFP0LN", strResult);
           // RS-422 line count: "1" is two-wire, anything else four-wire.
           if (strAuthMain != "1")
            {
                rap.wWires422Ant0 = Em422Wires.FourWire;
            }
            else
            {
                rap.wWires422Ant0 = Em422Wires.TwoWire;
            }

            strAuthMain = GetDataFromKey("UHFP0TR", strResult);
            // Termination is on only for "1".
            if (strAuthMain != "1")
            {
                rap.wTRAnt0 = EmTerminationResistance.NotTerminated;
            }
            else
            {
                rap.wTRAnt0 = EmTerminationResistance.Terminated;
            }

           strAuthMain = GetDataFromKey("UHFP0RS", strResult);
           if (strAuthMain != "1")
            {
                rap.wResMethAnt0 = EmResponseMethod.AutoResponseMethod;
            }
            else
            {
                rap.wResMethAnt0 = EmResponseMethod.ResponseRequestMethod;
            }

            // The UHFP1 block repeats the UHFP0 mappings one for one for the reader on antenna 1.
            strAuthMain = GetDataFromKey("UHFP1DL", strResult);
            if (strAuthMain != "1")
            {
                rap.wDataBitsAnt1 = EmDataBits.DataBits7;
            }
            else
            {
                rap.wDataBitsAnt1 = EmDataBits.DataBits8;
            }

            strAuthMain = GetDataFromKey("UHFP1PR", strResult);
            if (strAuthMain == "1")
            {
                rap.wParityAnt1 = Parity.Odd;
            }
            else if (strAuthMain == "2")
            {
                rap.wParityAnt1 = Parity.None;
            }
            else
            {
                rap.wParityAnt1 = Parity.Even;
            }

            strAuthMain = GetDataFromKey("UHFP1SB", strResult);
            if (strAuthMain != "1")
            {
                rap.wStopBitsAnt1 = StopBits.One;
            }
            else
            {
                rap.wStopBitsAnt1 = StopBits.Two;
            }

            strAuthMain = GetDataFromKey("UHFP1ST", strResult);
            try
            {
                // Same hex parse and logged failure as for UHFP0ST.
                rap.wStationAnt1 = Convert.ToInt32(strAuthMain, 16);
            }
            catch (Exception e)
            {
                log.WriteLine("ER,Exception UHFP1ST Value");
            }

            strAuthMain = GetDataFromKey("UHFP1BR", strResult);
            // Same baud table as UHFP0BR, including the 9600 fallback.
            if (strAuthMain == "5")
            {
                rap.wBaudRateAnt1 = EmBaudRate.BaudRate9600;
            }
            else if (strAuthMain == "6")
            {
                rap.wBaudRateAnt1 = EmBaudRate.BaudRate19200;
            }
            else if (strAuthMain == "7")
            {
                rap.wBaudRateAnt1 = EmBaudRate.BaudRate38400;
            }
            else if (strAuthMain == "8")
            {
                rap.wBaudRateAnt1 = EmBaudRate.BaudRate57600;
            }
            else if (strAuthMain == "9")
            {
                rap.wBaudRateAnt1 = EmBaudRate.BaudRate115200;
            }
            else if (strAuthMain == "10")
            {
                rap.wBaudRateAnt1 = EmBaudRate.BaudRate230400;
            }
            else
            {
                rap.wBaudRateAnt1 = EmBaudRate.BaudRate9600;
            }

            strAuthMain = GetDataFromKey("UHFP1LN", strResult);
            if (strAuthMain != "1")
            {
                rap.wWires422Ant1 = Em422Wires.FourWire;
            }
            else
            {
                rap.wWires422Ant1 = Em422Wires.TwoWire;
            }

            strAuthMain = GetDataFromKey("UHFP1TR", strResult);
            if (strAuthMain != "1")
            {
                rap.wTRAnt1 = EmTerminationResistance.NotTerminated;
            }
            else
            {
                rap.wTRAnt1 = EmTerminationResistance.Terminated;
            }

            strAuthMain = GetDataFromKey("UHFP1RS", strResult);
            if (strAuthMain != "1")
            {
                rap.wResMethAnt1 = EmResponseMethod.AutoResponseMethod;
            }
            else
            {
                rap.wResMethAnt1 = EmResponseMethod.ResponseRequestMethod;
            }


            // A CHGP0AD code n gives address 4 + 2n for n from 0 to 6, so "3" gives 10; any other
            // value, a missing key included, gives 4.
            strAuthMain = GetDataFromKey("CHGP0AD", strResult);
            switch (strAuthMain)
            {
                case "0": rap.wAnt0Addr = 4; break;
                case "1": rap.wAnt0Addr = 6; break;
                case "2": rap.wAnt0Addr = 8; break;
                case "3": rap.wAnt0Addr = 10; break;
                case "4": rap.wAnt0Addr = 12; break;
                case "5": rap.wAnt0Addr = 14; break;
                case "6": rap.wAnt0Addr = 16; break;
                default: rap.wAnt0Addr = 4; break;
            }
            strAuthMain = GetDataFromKey("CHGP0OF", strResult);
            try
            {
                // The offset is a sign character ('+' or '-', as Com_AntCompatiWrite writes it)
                // followed by hex digits. For example, "-001A" has its sign removed, parses to 26
                // and is stored as -26.
                bool bNegative = false;
                // If the text is null, StartsWith throws and the catch only logs, so wAnt0OffAddr
                // keeps its previous value.
                if (strAuthMain.StartsWith("-"))
                    bNegative = true;
                // Substring(1) removes the sign character in both the '+' and '-' cases; only '-'
                // changes the result below.
                strAuthMain = strAuthMain.Substring(1);
                rap.wAnt0OffAddr = Convert.ToInt32(strAuthMain, 16);
                if (bNegative == true)
                    rap.wAnt0OffAddr = rap.wAnt0OffAddr * -1;
            }
            catch (Exception e)
            {
                log.WriteLine("ER,Exception CHGP0OF Value");
            }

            // Same address table as CHGP0AD, applied to antenna 1.
            strAuthMain = GetDataFromKey("CHGP1AD", strResult);
            switch (strAuthMain)
            {
                case "0": rap.wAnt1Addr = 4; break;
                case "1": rap.wAnt1Addr = 6; break;
                case "2": rap.wAnt1Addr = 8; break;
                case "3": rap.wAnt1Addr = 10; break;
                case "4": rap.wAnt1Addr = 12; break;
                case "5": rap.wAnt1Addr = 14; break;
                case "6": rap.wAnt1Addr = 16; break;
                default: rap.wAnt1Addr = 4; break;
            }
            strAuthMain = GetDataFromKey("CHGP1OF", strResult);
            try
            {
                // Same sign-and-hex handling as CHGP0OF: "+0010" stores 16 and "-0010" stores -16.
                bool bNegative = false;
                if (strAuthMain.StartsWith("-"))
                    bNegative = true;
                strAuthMain = strAuthMain.Substring(1);
                rap.wAnt1OffAddr = Convert.ToInt32(strAuthMain, 16);
                if (bNegative == true)
                    rap.wAnt1OffAddr = rap.wAnt1OffAddr * -1;
            }
            catch (Exception e)
            {
                log.WriteLine("ER,Exception CHGP1OF Value");
            }

            // The 232C keys set up the RS-232C port with the same data length, parity and stop bit
            // codes as the reader ports.
            strAuthMain = GetDataFromKey("232CDL", strResult);
           if (strAuthMain != "1")
            {
                rap.wDataBits232c = EmDataBits.DataBits7;
            }
            else
            {
                rap.wDataBits232c = EmDataBits.DataBits8;
            }

           strAuthMain = GetDataFromKey("232CPR", strResult);
           if (strAuthMain == "1")
            {
                rap.wParity232c = Parity.Odd;
            }
            else if (strAuthMain == "2")
            {
                rap.wParity232c = Parity.None;
            }
            else
            {
                rap.wParity232c = Parity.Even;
            }
            strAuthMain = GetDataFromKey("232CSB", strResult);
            if (strAuthMain != "1")
            {
                rap.wStopBits232c = StopBits.One;
            }
            else
            {
                rap.wStopBits232c = StopBits.Two;
            }

            strAuthMain = GetDataFromKey("232CBR", strResult);
            // The RS-232C baud table starts at "0" for 300 and goes to "10" for 230400; any other
            // value gives 300.
            switch (strAuthMain)
            {
                case "0": rap.wBaudRate232c = EmBaudRate.BaudRate300; break;
                case "1": rap.wBaudRate232c = EmBaudRate.BaudRate600; break;
                case "2": rap.wBaudRate232c = EmBaudRate.BaudRate1200; break;
                case "3": rap.wBaudRate232c = EmBaudRate.BaudRate2400; break;
                case "4": rap.wBaudRate232c = EmBaudRate.BaudRate4800; break;
                case "5": rap.wBaudRate232c = EmBaudRate.BaudRate9600; break;
                case "6": rap.wBaudRate232c = EmBaudRate.BaudRate19200; break;
                case "7": rap.wBaudRate232c = EmBaudRate.BaudRate38400; break;
                case "8": rap.wBaudRate232c = EmBaudRate.BaudRate57600; break;
                case "9": rap.wBaudRate232c = EmBaudRate.BaudRate115200; break;
                case "10": rap.wBaudRate232c = EmBaudRate.BaudRate230400; break;
                default: rap.wBaudRate232c = EmBaudRate.BaudRate300; break;
            }
            strAuthMain = GetDataFromKey("232CFC", strResult);
            // Flow control is the RTS handshake for "1" and none otherwise.
            if (strAuthMain != "1")
            {
                rap.wHandshake232c = Handshake.None;
            }
            else
            {
                rap.wHandshake232c = Handshake.RequestToSend;
            }

            // The 422 keys reuse the same data length, parity and stop bit codes for the RS-422
            // port.
            strAuthMain = GetDataFromKey("422DL", strResult);
            if (strAuthMain != "1")
            {
                rap.wDataBits422 = EmDataBits.DataBits7;
            }
            else
            {
                rap.wDataBits422 = EmDataBits.DataBits8;
            }

            strAuthMain = GetDataFromKey("422PR", strResult);
            if (strAuthMain == "1")
            {
                rap.wParity422 = Parity.Odd;
            }
            else if (strAuthMain == "2")
            {
                rap.wParity422 = Parity.None;
            }
            else
            {
                rap.wParity422 = Parity.Even;
            }

            strAuthMain = GetDataFromKey("422SB", strResult);
            if (strAuthMain != "1")
            {
                rap.wStopBits422 = StopBits.One;
            }
            else
            {
                rap.wStopBits422 = StopBits.Two;
            }

            strAuthMain = GetDataFromKey("422BR", strResult);
            // The RS-422 table runs past the RS-232C one, with "11" and "12" for 460800 and
            // 921600; unknown values give 300.
            switch (strAuthMain)
            {
                case "0": rap.wBaudRate422 = EmBaudRate.BaudRate300; break;
                case "1": rap.wBaudRate422 = EmBaudRate.BaudRate600; break;
                case "2": rap.wBaudRate422 = EmBaudRate.BaudRate1200; break;
                case "3": rap.wBaudRate422 = EmBaudRate.BaudRate2400; break;
                case "4": rap.wBaudRate422 = EmBaudRate.BaudRate4800; break;
                case "5": rap.wBaudRate422 = EmBaudRate.BaudRate9600; break;
                case "6": rap.wBaudRate422 = EmBaudRate.BaudRate19200; break;
                case "7": rap.wBaudRate422 = EmBaudRate.BaudRate38400; break;
                case "8": rap.wBaudRate422 = EmBaudRate.BaudRate57600; break;
                case "9": rap.wBaudRate422 = EmBaudRate.BaudRate115200; break;
                case "10": rap.wBaudRate422 = EmBaudRate.BaudRate230400; break;
                case "11": rap.wBaudRate422 = EmBaudRate.BaudRate460800; break;
                case "12": rap.wBaudRate422 = EmBaudRate.BaudRate921600; break;
                default: rap.wBaudRate422 = EmBaudRate.BaudRate300; break;
            }

            // 422LN and 422TR follow the same two-wire and termination rules as the reader ports.
            strAuthMain = GetDataFromKey("422LN", strResult);
            if (strAuthMain != "1")
            {
                rap.wWires422 = Em422Wires.FourWire;
            }
            else
            {
                rap.wWires422 = Em422Wires.TwoWire;
            }

            strAuthMain = GetDataFromKey("422TR", strResult);
            if (strAuthMain != "1")
            {
                rap.wTR422 = EmTerminationResistance.NotTerminated;
            }
            else
            {
                rap.wTR422 = EmTerminationResistance.Terminated;
            }
            
            // IPv4通信 
            strAuthMain = GetDataFromKey("IPV4EN", strResult);
            // IPv4 is enabled only for "1"; the address, subnet mask and gateway that follow are
            // stored as text without parsing.
            if (strAuthMain != "1")
            {
                rap.wbIPv4Enable = false;
            }
            else
            {
                rap.wbIPv4Enable = true;
            }

            strVersion = GetDataFromKey("IPV4AD", strResult);
            rap.wIPv4Address = strVersion;

            strVersion = GetDataFromKey("IPV4SM", strResult);
            rap.wIPv4Subnet = strVersion;

            strVersion = GetDataFromKey("IPV4DG", strResult);
            rap.wIPv4DefaultGateWay = strVersion;
                                    
            // IPv6通信 
            strAuthMain = GetDataFromKey("IPV6EN", strResult);
            // The same "1"-only rule applies to IPv6 and to router advertisement below.
            if (strAuthMain != "1")
            {
                rap.wbIPv6Enable = false;
            }
            else
            {
                rap.wbIPv6Enable = true;
            }
            strAuthMain = GetDataFromKey("IPV6RA", strResult);
            if (strAuthMain != "1")
            {
                rap.wbIPv6RAEnable = false;
            }
            else
            {
                rap.wbIPv6RAEnable = true;
            }
            // The IPv6 address and gateway are kept as text, like their IPv4 counterparts.
            strVersion = GetDataFromKey("IPV6AD", strResult);
            rap.wIPv6Address = strVersion;
            string strIPv6PL;
            strIPv6PL = GetDataFromKey("IPV6PF", strResult);
            try
            {
                // The prefix length arrives as hex, so "40" becomes 64; on a parse failure it is
                // logged and the old value stays.
                rap.wIPv6PrefixLength = Convert.ToInt32( strIPv6PL, 16);
            }
            catch (Exception e)
            {
                log.WriteLine("ER,Exception IPV6PF Value");
            }
            strVersion = GetDataFromKey("IPV6DG", strResult);
            rap.wIPv6DefaultGateway = strVersion;

            // インターフェース2020番ポート許可設定状態                   
            strAuthMain = GetDataFromKey("IPP0EN", strResult);
            // Both port permission flags, like the password flag below, are true only for "1".
            if (strAuthMain != "1")
            {
                rap.wbIPPort2020 = false;
            }
            else
            {
                rap.wbIPPort2020 = true;
            }
            // インターフェース2021番ポート許可設定状態                   
            strAuthMain = GetDataFromKey("IPP1EN", strResult);
            if (strAuthMain != "1")
            {
                rap.wbIPPort2021 = false;
            }
            else
            {
                rap.wbIPPort2021 = true;
            }

            // パスワード利用設定
            strAuthMain = GetDataFromKey("ETHPW", strResult);
            if (strAuthMain != "1")
            {
                rap.wbPasswordEnabled = false;
            }
            else
            {
                rap.wbPasswordEnabled = true;
            }
            // パスワード長喪失時処理設定
            strAuthMain = GetDataFromKey("ETHPWL", strResult);
            // Unlike the two-state keys, ETHPWL has three outcomes: "0" and "1" map to 0 and 1,
            // and anything else, a missing key included, maps to -1.
            if (strAuthMain == "0")
            {
                rap.riPWLength = 0;
            }
            else if (strAuthMain == "1")
            {
                rap.riPWLength = 1;
            }
            else
            {
                rap.riPWLength = -1;
            }

            // コマンドデータ受付時間監視
            string strCDTO;
            strCDTO =  GetDataFromKey("CDTO", strResult);
            try
            {
                // The command byte timeout is also hex text, so "0A" stores 10; parse failures are
                // logged and skipped.
                rap.wCommandByteTimeout = Convert.ToInt32(strCDTO, 16);
            }
            catch (Exception e)
            {
                log.WriteLine("ER,Exception CDTO Value");
            }

            // True is returned once the reply has passed the CkResponseKeyAndData check, even if
            // some hex fields failed to parse and were only logged.
            return true;
        }
    }
}
