/*
 * Runs SysPm's UHF reader/writer settings paths against the reader blocks the server keeps for
 * each port, reached through Rw. Each test seeds or clears bytes in the Conn and Op blocks, calls
 * a SysPm read or write, and compares rap fields or the raw block bytes. Private write steps are
 * called through reflection with Private. Reads fill SysPm.rap and writes take their values from
 * rap. A test therefore sets rap before a write and checks rap after a read. The last test sends a
 * raw colon frame that reads tag memory directly.
 */
using System;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using DeviceStandIn;
using DS60MUComm;
using Xunit;

namespace DS60MUApp.Tests
{
    /// <summary>
    /// The UHF reader/writer jobs (CRW pass-through) and a raw "::" tag read, through the SysPm
    /// methods the screens call, against the stand-in's reader blocks and tag memory.
    /// </summary>
    public class ReaderWriterTests : IDisposable
    {
        public ReaderWriterTests() => DeviceLink.Open();
        public void Dispose() => DeviceLink.Close();

        /// <summary>
        /// Picks the server's reader/writer by the same port number that the SysPm methods take.
        /// </summary>
        private static ReaderWriter Rw(int port) => DeviceLink.Server.Controller.ReaderWriters[port];

        /// <summary>Calls a private SysPm method that returns Task&lt;bool&gt;.</summary>
        private static Task<bool> Private(string name, params object[] args) =>
            (Task<bool>)typeof(SysPm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

        [Fact]
        public async Task ConnectionBlocksAreReadFromAReaderAtStation5()
        {
            // 38400, 7 bits, odd, 2 stop bits, 2-wire, not terminated, station 5
            Rw(0).Conn["1"] = new byte[] { 0x02, 0x00, 0x02, 0x01, 0x02, 0x01, 0x05 };
            // Requests go to rap.wStationAnt0, and the reader here sits at station 5, the last
            // byte of block 1.
            SysPm.rap.wStationAnt0 = 5;

            // Block 0 gives the reader's name and version; the name is stored both in rwName and
            // in the port-0 copy rwName0.
            Assert.True(await SysPm.RDWT_ConnectionSettings_ReadBlock0(0));
            Assert.Equal("DS10", SysPm.rap.rwName);
            Assert.Equal("1.00", SysPm.rap.rwVersion);
            Assert.Equal("DS10", SysPm.rap.rwName0);

            // Block 1 is read by a private step; each seeded byte lands in one rap field, in the
            // order given by the comment above.
            Assert.True(await Private("RDWT_ConnectionSettings_ReadBlock1", 0));
            Assert.Equal(EmBaudRate.BaudRate38400, SysPm.rap.wBaudRateAnt0);
            Assert.Equal(EmDataBits.DataBits7, SysPm.rap.wDataBitsAnt0);
            Assert.Equal(System.IO.Ports.Parity.Odd, SysPm.rap.wParityAnt0);
            Assert.Equal(System.IO.Ports.StopBits.Two, SysPm.rap.wStopBitsAnt0);
            Assert.Equal(Em422Wires.TwoWire, SysPm.rap.wWires422Ant0);
            Assert.Equal(EmTerminationResistance.NotTerminated, SysPm.rap.wTRAnt0);
            Assert.Equal(5, SysPm.rap.wStationAnt0);
        }

        [Fact]
        public async Task OperationSettingsWrittenAreReadBack()
        {
            GlobalVariables.Global_SelectedModelName = "DS-10URW";
            SysPm.rap.rw9210 = false; SysPm.rap.rw9214 = false; SysPm.rap.rw9222 = false;
            SysPm.rap.rwdBm10 = 14;
            // Writing to port 1 and reading back with a fresh rap shows which flags the block
            // keeps. rw9212 and rw9220 are not set here, yet they come back true.
            Assert.True(await SysPm.RDWT_OperationSettings_Write(1));

            // A fresh rap makes sure the values checked below come from the read and not from the
            // write's input.
            SysPm.rap = new AppInfo();
            Assert.True(await SysPm.RDWT_OperationSettings_Read(1));
            Assert.False(SysPm.rap.rw9210);
            Assert.True(SysPm.rap.rw9212);
            Assert.False(SysPm.rap.rw9214);
            Assert.True(SysPm.rap.rw9220);
            Assert.False(SysPm.rap.rw9222);
            Assert.Equal(14, SysPm.rap.rwdBm10);
        }

        [Fact]
        public async Task MaskAndSelectBlocksAreReadIntoRap()
        {
            Rw(0).Op["40"] = new byte[] { 0x01, 0x04, 0x06, 0x02 };        // on, SL, A6, bank 2
            Rw(0).Op["50"] = new byte[] { 0x03, 0x02, 0x01, 0x0A, 0x01 };  // in selected, S2, B, Q0A, dynamic

            // The mask read uses block 40 and the select read uses block 50 for port 0, as the
            // seeded bytes and the checked fields line up.
            Assert.True(await SysPm.GetMaskSetting(0));
            Assert.True(SysPm.rap.rwMask);
            Assert.Equal(EmTarget.SL, SysPm.rap.rwTarget);
            Assert.Equal(EmAction.A6, SysPm.rap.rwAction);
            Assert.Equal(2, SysPm.rap.rwMaskBank);

            Assert.True(await SysPm.GetSelectSetting(0));
            Assert.Equal(EmSEL.InSelectedTag, SysPm.rap.rwSEL);
            Assert.Equal(EmSesFlag.S2, SysPm.rap.rwSesFlag);
            Assert.Equal(EmFlagTarget.B, SysPm.rap.rwFlagTarget);
            Assert.Equal(EmQValue.Q0A, SysPm.rap.rwQValue);
            Assert.Equal(EmQueryAdjust.Dynamic, SysPm.rap.rwQueryAdjust);
        }

        [Fact]
        public async Task BasicSettingIsReadIntoRap()
        {
            // With no seeding, the values come from the server's own block 30: Time mode, rwOV all
            // ones, rwOSD 0 and rwRC 65535.
            Assert.True(await SysPm.ReadSettingBasic(0));
            Assert.Equal(EmOM.Time, SysPm.rap.rwOM);
            Assert.Equal(0xFFFFFFFFu, SysPm.rap.rwOV);
            Assert.Equal(0, SysPm.rap.rwOSD);
            Assert.Equal(65535, SysPm.rap.rwRC);
        }

        [Fact]
        public async Task AReaderAnsweringOnRequestIsAskedForTheResult()
        {
            var rw = Rw(0);
            rw.Conn["2"][2] = 1;                 // response request: the ack only, the result on ?71
            // Bytes 10 and 11 of block 30 hold rwRC low byte first, so 7 then 0 reads back as 7.
            rw.Op["30"][10] = 7; rw.Op["30"][11] = 0;

            // A read and a write must both still work when the reader only acknowledges. The read
            // shows the seeded count, and the write leaves its bytes in block 31.
            Assert.True(await SysPm.ReadSettingBasic(0));
            Assert.Equal(7, SysPm.rap.rwRC);
            Assert.True(await SysPm.GetMaskSetting(0));
            SysPm.rap.rwOM = EmOM.Cycle; SysPm.rap.rwOV = 2; SysPm.rap.rwOSD = 0; SysPm.rap.rwRC = 3;
            Assert.True(await Private("RDWT_OperationSettings_WriteBlock3", 0, 1));
            // For Cycle, 2, 0 and 3 the twelve bytes are 01000000, 02000000, 0000 and 0300, each
            // value low byte first. The Time, all-ones and 65535 case below follows the same
            // layout.
            Assert.Equal("010000000200000000000300", Convert.ToHexString(rw.Op["31"]));
        }

        [Fact]
        public async Task AFailedReadResumesTheController()
        {
            SysPm.rap.wStationAnt0 = 3;          // no reader at station 3: no reply lines

            // A read with no reply returns false, and the controller's Paused flag must be clear
            // again after each failed call.
            Assert.False(await SysPm.ReadSettingBasic(0));
            Assert.False(DeviceLink.Server.Controller.Paused);
            Assert.False(await SysPm.GetMaskSetting(0));
            Assert.False(DeviceLink.Server.Controller.Paused);
        }

        [Fact]
        public async Task InitializationWritesLeaveTheirValuesInTheReaderBlocks()
        {
            // RDWT_ConnectionSettings_Initialization calls WriteBlock1, which calls
            // UI2pm_MainAntUHF (it reads the main window's controls) and can't run here, so the
            // writes it makes around it are run as it makes them.
            var rw = Rw(0);
            // Each block starts with values the writes must change. The checks below then show
            // what every write actually stored.
            rw.Conn["2"] = new byte[] { 9, 9, 9, 9, 9, 9, 9 };
            rw.Op["30"] = new byte[12]; rw.Op["31"] = new byte[12];
            rw.Op["40"][0] = 1; rw.Op["41"][0] = 1;
            rw.Op["50"] = new byte[5]; rw.Op["51"] = new byte[5];

            Assert.True(await Private("RDWT_ConnectionSettings_WriteBlock2", 0));
            SysPm.rap.rwOM = EmOM.Time; SysPm.rap.rwOV = 0xffffffff; SysPm.rap.rwOSD = 0; SysPm.rap.rwRC = 65535;
            // The last argument picks the block: 0 writes block 30 and 1 writes block 31, as the
            // expected bytes show.
            Assert.True(await Private("RDWT_OperationSettings_WriteBlock3", 0, 0));
            SysPm.rap.rwOM = EmOM.Cycle; SysPm.rap.rwOV = 1; SysPm.rap.rwOSD = 0; SysPm.rap.rwRC = 1;
            Assert.True(await Private("RDWT_OperationSettings_WriteBlock3", 0, 1));
            // With rwMask false, both mask writes clear the first byte of blocks 40 and 41.
            SysPm.rap.rwMask = false;
            Assert.True(await Private("RDWT_OperationSettings_WriteBlock4", 0, 0));
            Assert.True(await Private("RDWT_OperationSettings_WriteBlock4", 0, 1));
            SysPm.rap.rwSEL = EmSEL.AllTag00; SysPm.rap.rwSesFlag = EmSesFlag.S0; SysPm.rap.rwFlagTarget = EmFlagTarget.A_B;
            SysPm.rap.rwQValue = EmQValue.Q00; SysPm.rap.rwQueryAdjust = EmQueryAdjust.Static;
            Assert.True(await Private("RDWT_OperationSettings_WriteBlock5", 0, 0));
            // Only the flag target changes between the two select writes: A_B leaves 02 in byte 2
            // of block 50, and A leaves 00 in block 51.
            SysPm.rap.rwFlagTarget = EmFlagTarget.A;
            Assert.True(await Private("RDWT_OperationSettings_WriteBlock5", 0, 1));

            // The block-2 write clears its first three bytes and leaves the four 09 bytes after
            // them as they were.
            Assert.Equal("00000009090909", Convert.ToHexString(rw.Conn["2"]));
            Assert.Equal("00000000FFFFFFFF0000FFFF", Convert.ToHexString(rw.Op["30"]));
            Assert.Equal("010000000100000000000100", Convert.ToHexString(rw.Op["31"]));
            Assert.Equal(0, rw.Op["40"][0]);
            Assert.Equal(0, rw.Op["41"][0]);
            Assert.Equal("0000020000", Convert.ToHexString(rw.Op["50"]));
            Assert.Equal("0000000000", Convert.ToHexString(rw.Op["51"]));
        }

        [Fact]
        public async Task RawTagReadReturnsTheTagMemory()
        {
            // UserControl_AccessTestDS8PK: start 1A (hex), length 16 (decimal)
            string cmd = "::" + SysPm.rap.wStationNo.ToString("X") + "0" + "?10**0" + 0x1A.ToString("X04") + 16.ToString("X04") + "H";
            cmd += Communication.CalculateSumCheck(cmd, 3, cmd.Length) + "\r";
            var enc = Encoding.GetEncoding("shift_jis");

            // The colon frame carries its own check, so it is sent as built, without
            // Comm_InternalCommandSet.
            string reply = enc.GetString(await Communication.Comm_Access_Contoroller(enc.GetBytes(cmd), 3000, false));

            Assert.Equal('#', reply[4]);
            // The test expects '#' at index 4, and tag 0's 16 bytes from offset 1A as 32 hex
            // characters starting at index 19.
            Assert.Equal(Convert.ToHexString(DeviceLink.Server.Controller.Tags.Tag[0].Bytes, 0x1A, 16), reply.Substring(19, 32));
        }
    }
}
