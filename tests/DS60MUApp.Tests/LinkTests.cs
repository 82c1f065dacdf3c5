/*
 * Opens a link before each test and closes it after. It checks that disconnect and reset are
 * acknowledged, and that three failures reach SysPm callers as the return value 1: a settings key
 * missing on the controller, a reply with a bad checksum, and no reply at all. In each failure
 * case the reboot flag or ap value involved must be left as it was.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace DS60MUApp.Tests
{
    /// <summary>Link commands and the error paths the tool checks.</summary>
    public class LinkTests : IDisposable
    {
        public LinkTests() => DeviceLink.Open();
        public void Dispose() => DeviceLink.Close();

        [Fact]
        public async Task DisconnectAndResetAreAcknowledged()
        {
            Assert.Equal(0, await SysPm.Comm_Disconnect());
            Assert.Equal(0, await SysPm.Comm_Reset());
        }

        [Fact]
        public async Task AKeyTheControllerRefusesMakesTheWriteFail()
        {
            var settings = DeviceLink.Server.Controller.Settings;
            // With this key gone from the controller's settings, the RS-232C write is expected to
            // fail and not to request a reboot.
            lock (settings) settings.Remove("rs_232c_config.flow_control");
            SysPm.SetReqDeviceRebootStatus(false);
            Assert.Equal(1, await SysPm.Com_RS232CWrite());
            Assert.False(SysPm.GetReqDeviceRebootStatus());
        }

        [Fact]
        public async Task AReplyWithAWrongChecksumIsRefused()
        {
            SysPm.ap.rbSER = "unchanged";
            // Only the next reply is corrupted; the second read at the end shows the link still
            // works.
            DeviceLink.Server.CorruptNextChecksum = true;
            Assert.Equal(1, await SysPm.Com_SerialNoRead());
            Assert.Equal("unchanged", SysPm.ap.rbSER);
            Assert.Equal(0, await SysPm.Com_SerialNoRead());       // 次の応答は正しい
        }

        [Fact]
        public async Task NoReplyGivesTheFailureMarker()
        {
            DeviceLink.Server.Silent = true;
            // The value set here must survive the failed read unchanged.
            SysPm.ap.wCommandByteTimeout = 7;
            Assert.Equal(1, await SysPm.Com_OtherRead());           // IPv4 では 10 秒待つ
            Assert.Equal(7, SysPm.ap.wCommandByteTimeout);
        }
    }
}
