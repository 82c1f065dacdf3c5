/*
 * Round-trips each settings group through the device. A test changes SysPm.ap, calls the group's
 * write, swaps in a fresh ap with Written, calls the matching read and compares chosen fields with
 * AssertReadBack. Because ap is replaced before the read, a field matches only if the device
 * stored it and the read filled it in. Other tests cover the date and clock, a serial number
 * containing braces, the password flag arriving through the Ethernet read, and the full read that
 * also fills bkap.
 */
using System;
using System.IO.Ports;
using System.Threading.Tasks;
using Xunit;

namespace DS60MUApp.Tests
{
    /// <summary>Each settings group: change ap, write, start from a fresh ap, read back, compare.</summary>
    public class SettingsTests : IDisposable
    {
        public SettingsTests() => DeviceLink.Open();
        public void Dispose() => DeviceLink.Close();

        /// <summary>Replaces ap by a fresh one and returns the one that was written.</summary>
        private static AppInfo Written()
        {
            // Writes take their values from SysPm.ap, so the caller keeps the written object while
            // the reads fill the new one.
            AppInfo w = SysPm.ap;
            SysPm.ap = new AppInfo();
            return w;
        }

        private static void AssertReadBack(AppInfo written, params string[] fields)
        {
            foreach (string f in fields)
            {
                // Fields are found by name; a misspelled name gives null here, and the test then
                // fails with a NullReferenceException rather than a message.
                var fi = typeof(AppInfo).GetField(f);
                // The static object.Equals compares boxed enums and numbers by value, so a field
                // and its read-back copy match when their values are equal.
                Assert.True(Equals(fi.GetValue(written), fi.GetValue(SysPm.ap)), f + ": " + fi.GetValue(written) + " != " + fi.GetValue(SysPm.ap));
            }
        }

        [Fact]
        public async Task AntennaBaseSettingsComeBack()
        {
            var ap = SysPm.ap;
            ap.wOpeMode = EmOpeMode.CompatibilityMode;
            ap.wAnt0 = EmAntenna.RFIDAntennaMicroWave; ap.wbExtPwAnt0 = true;
            ap.wAnt0Mode = EmAntMode.MicrowaveUHFCombinedCommunication; ap.wAnt0UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS422;
            ap.wAnt1 = EmAntenna.RFIDReaderUHF; ap.wbExtPwAnt1 = true;
            ap.wAnt1Mode = EmAntMode.UHFConversionCommunication; ap.wAnt1UHFDCommDIF = EmAntUHFDirectCommDedicatedIF.RS232C;
            ap.wComMeth = EmComMeth.AntennaScan; ap.wRespMeth = EmResponseMethod.ResponseRequestMethod; ap.wCMPTIF = EmCMPTIF.RS422;
            // For these Com_ methods 0 means success; 1 is the failure value that LinkTests
            // checks.
            Assert.Equal(0, await SysPm.Com_AntBaseWrite());
            var w = Written();
            Assert.Equal(0, await SysPm.Com_AntBaseRead());
            AssertReadBack(w, "wOpeMode", "wAnt0", "wbExtPwAnt0", "wAnt0Mode", "wAnt0UHFDCommDIF", "wAnt1", "wbExtPwAnt1",
                "wAnt1Mode", "wAnt1UHFDCommDIF", "wComMeth", "wRespMeth", "wCMPTIF");
        }

        [Fact]
        public async Task UhfPortSettingsComeBack()
        {
            var ap = SysPm.ap;
            ap.wDataBitsAnt0 = EmDataBits.DataBits7; ap.wParityAnt0 = Parity.Odd; ap.wStopBitsAnt0 = StopBits.Two;
            ap.wStationAnt0 = 0x1F; ap.wBaudRateAnt0 = EmBaudRate.BaudRate921600; ap.wWires422Ant0 = Em422Wires.TwoWire;
            ap.wTRAnt0 = EmTerminationResistance.NotTerminated; ap.wResMethAnt0 = EmResponseMethod.ResponseRequestMethod;
            ap.wParityAnt1 = Parity.None; ap.wStationAnt1 = 5; ap.wBaudRateAnt1 = EmBaudRate.BaudRate9600;
            // The port-1 data bits, stop bits, wires, termination and response method are not set
            // above but are still compared. Their starting values must therefore survive the write
            // and read as well.
            Assert.Equal(0, await SysPm.Com_AntUHFWrite(true, true));
            var w = Written();
            Assert.Equal(0, await SysPm.Com_AntUHFRead());
            AssertReadBack(w, "wDataBitsAnt0", "wParityAnt0", "wStopBitsAnt0", "wStationAnt0", "wBaudRateAnt0", "wWires422Ant0",
                "wTRAnt0", "wResMethAnt0", "wDataBitsAnt1", "wParityAnt1", "wStopBitsAnt1", "wStationAnt1", "wBaudRateAnt1",
                "wWires422Ant1", "wTRAnt1", "wResMethAnt1");
        }

        [Fact]
        public async Task CompatibleSettingsComeBack()
        {
            // A negative offset, -300, and a positive one, 0x12C or 300, are both written, so the
            // read must give the signed values back.
            SysPm.ap.wAnt0Addr = 0x0A; SysPm.ap.wAnt0OffAddr = -300;
            SysPm.ap.wAnt1Addr = 0x10; SysPm.ap.wAnt1OffAddr = 0x12C;
            Assert.Equal(0, await SysPm.Com_AntCompatiWrite());
            var w = Written();
            Assert.Equal(0, await SysPm.Com_AntCompatiRead());
            AssertReadBack(w, "wAnt0Addr", "wAnt0OffAddr", "wAnt1Addr", "wAnt1OffAddr");
        }

        [Fact]
        public async Task Rs232cSettingsComeBack()
        {
            var ap = SysPm.ap;
            ap.wDataBits232c = EmDataBits.DataBits8; ap.wParity232c = Parity.Even; ap.wStopBits232c = StopBits.Two;
            ap.wBaudRate232c = EmBaudRate.BaudRate115200; ap.wHandshake232c = Handshake.RequestToSend;
            // The RS-232C write passes here with the server's settings intact; LinkTests makes the
            // same call fail by removing a key.
            Assert.Equal(0, await SysPm.Com_RS232CWrite());
            var w = Written();
            Assert.Equal(0, await SysPm.Com_RS232CRead());
            AssertReadBack(w, "wDataBits232c", "wParity232c", "wStopBits232c", "wBaudRate232c", "wHandshake232c");
        }

        [Fact]
        public async Task Rs422SettingsComeBack()
        {
            var ap = SysPm.ap;
            ap.wDataBits422 = EmDataBits.DataBits8; ap.wParity422 = Parity.Odd; ap.wStopBits422 = StopBits.Two;
            ap.wStationNo = 0x1F; ap.wBaudRate422 = EmBaudRate.BaudRate921600; ap.wWires422 = Em422Wires.FourWire;
            ap.wTR422 = EmTerminationResistance.Terminated;
            Assert.Equal(0, await SysPm.Com_RS422Write());
            var w = Written();
            Assert.Equal(0, await SysPm.Com_RS422Read());
            AssertReadBack(w, "wDataBits422", "wParity422", "wStopBits422", "wStationNo", "wBaudRate422", "wWires422", "wTR422");
        }

        [Fact]
        public async Task EthernetSettingsComeBack()
        {
            var ap = SysPm.ap;
            // Port 2020 is set off and 2021 on, so the two flags are checked in opposite states.
            ap.wbIPv4Enable = true; ap.wIPv4Address = "127.0.0.1"; ap.wIPv4Subnet = "255.0.0.0"; ap.wIPv4DefaultGateWay = "127.0.0.254";
            ap.wbIPv6Enable = true; ap.wbIPv6RAEnable = true; ap.wIPv6Address = "fd00::10"; ap.wIPv6PrefixLength = 48;
            ap.wIPv6DefaultGateway = "fd00::1"; ap.wbIPPort2020 = false; ap.wbIPPort2021 = true;
            Assert.Equal(0, await SysPm.Com_EthernetWrite());
            var w = Written();
            Assert.Equal(0, await SysPm.Com_EthernetRead());
            AssertReadBack(w, "wbIPv4Enable", "wIPv4Address", "wIPv4Subnet", "wIPv4DefaultGateWay", "wbIPv6Enable", "wbIPv6RAEnable",
                "wIPv6Address", "wIPv6PrefixLength", "wIPv6DefaultGateway", "wbIPPort2020", "wbIPPort2021");
        }

        [Fact]
        public async Task PasswordUseComesBackThroughTheEthernetRead()
        {
            // The password flag is written by Com_PasswordWrite, not by the Ethernet write, yet it
            // is expected back from Com_EthernetRead.
            SysPm.ap.wbPasswordEnabled = true;
            Assert.Equal(0, await SysPm.Com_PasswordWrite("s3cret"));
            // ap is replaced with the flag false, so a true after the read must come from the
            // device.
            SysPm.ap = new AppInfo { wbPasswordEnabled = false };
            Assert.Equal(0, await SysPm.Com_EthernetRead());
            Assert.True(SysPm.ap.wbPasswordEnabled);
        }

        [Fact]
        public async Task InterCodeTimeoutAndTrgRunComeBack()
        {
            var ap = SysPm.ap;
            // The timeout 0x3C and the three trigger/run flags go out in two separate writes and
            // come back through the single Com_OtherRead.
            ap.wCommandByteTimeout = 0x3C; ap.wbTrg0Active = false; ap.wbTrg1Active = false; ap.wbRunActive = false;
            Assert.Equal(0, await SysPm.Com_CodeTimeoutWrite());
            Assert.Equal(0, await SysPm.Com_TrigRunWrite());        // 末尾に空の項目がある
            var w = Written();
            Assert.Equal(0, await SysPm.Com_OtherRead());
            AssertReadBack(w, "wCommandByteTimeout", "wbTrg0Active", "wbTrg1Active", "wbRunActive");
        }

        [Fact]
        public async Task DateWriteSetsTheClockShownInTheStatus()
        {
            SysPm.SetReqDeviceRebootStatus(false);
            // UserControl_Dates の形: yyMMdd + 曜日(日=00) + HHmmss
            Assert.Equal(0, await SysPm.Com_DateTimeWrite("25061500123045"));
            Assert.False(SysPm.GetReqDeviceRebootStatus());     // 日時は再起動不要
            // Comm_S_Status_DYNA returns a bool instead of the 0/1 code, and it fills SysPm.rap,
            // not ap.
            Assert.True(await SysPm.Comm_S_Status_DYNA());
            // Date 250615, weekday 00 and time 123045 appear in rbNT as 2025/06/15 12:30.
            Assert.StartsWith("2025/06/15 12:30", SysPm.rap.rbNT);
        }

        /// <summary>波括弧を含む値も送受信のログ行で落ちない</summary>
        [Fact]
        public async Task SerialNumberComesBack()
        {
            Assert.Equal(0, await SysPm.Com_SerialNoWrite("DS{0}12345"));
            SysPm.ap = new AppInfo();
            Assert.Equal(0, await SysPm.Com_SerialNoRead());
            // The read must return the braces literally, as written.
            Assert.Equal("DS{0}12345", SysPm.ap.rbSER);
        }

        [Fact]
        public async Task AllSettingsAreReadAndKeptAsTheBackup()
        {
            // Com_AllPmRead fills ap from every group and also fills bkap.
            Assert.Equal(0, await SysPm.Com_AllPmRead());
            var ap = SysPm.ap;
            // 1件ずつ各グループから（AppInfo の初期値と違う装置の値）
            Assert.Equal(EmAntMode.UHFDirectCommunication, ap.wAnt0Mode);
            Assert.Equal(EmAntenna.RFIDReaderUHF, ap.wAnt0);
            Assert.Equal(0, ap.wAnt0OffAddr);
            Assert.Equal(EmDataBits.DataBits8, ap.wDataBits232c);
            Assert.Equal(EmDataBits.DataBits8, ap.wDataBits422);
            Assert.True(ap.wbIPv4Enable);
            Assert.False(ap.wbPasswordEnabled);
            Assert.True(ap.wbTrg0Active);
            Assert.Equal(1, ap.wCommandByteTimeout);
            // bkap is checked with two of the same fields as ap, so it holds the device's values
            // rather than a fresh AppInfo's.
            Assert.Equal(EmAntMode.UHFDirectCommunication, SysPm.bkap.wAnt0Mode);
            Assert.True(SysPm.bkap.wbIPv4Enable);
        }
    }
}
