/*
 * Checks a raw keep-alive and the status reads Comm_S_Status_STAT and Comm_S_Status_DYNA over the
 * link. Send frames a request with Comm_InternalCommandSet, sends it and returns the decoded
 * reply. Each test opens the link itself. Dispose closes it, and Close does nothing when no server
 * is open.
 */
using System.Text;
using System.Threading.Tasks;
using DS60MUComm;
using Xunit;

namespace DS60MUApp.Tests
{
    public class StatusTests : System.IDisposable
    {
        public void Dispose() => DeviceLink.Close();

        /// <summary>Sends a frame built as the tool builds it ("PCbbbb0S…ssss\r") and returns the reply.</summary>
        internal static async Task<string> Send(string req)
        {
            var enc = Encoding.GetEncoding("shift_jis");
            byte[] b = enc.GetBytes(req);
            Communication.Comm_InternalCommandSet(b, req.Length);
            return enc.GetString(await Communication.Comm_Access_Contoroller(b));
        }

        [Fact]
        public async Task KeepAliveFrameIsAnswered()
        {
            DeviceLink.Open();
            // The reply's length field reads 000F and its station is 0; the result code at index
            // 11 is 00.
            Assert.StartsWith("PC000F0RCHK00", await Send("PCbbbb0SCHKssss\r"));
        }

        [Fact]
        public async Task StatusReadsFillRapFromTheControllersSettingsAndOutputs()
        {
            DeviceLink.Open();
            // 設定を書いてから STAT で読む（STAT は設定と同じ値を返す）
            SysPm.ap.wStationNo = 0x1F;
            SysPm.ap.wBaudRate422 = EmBaudRate.BaudRate921600;
            Assert.Equal(0, await SysPm.Com_RS422Write());
            // ソフトI/O画面と同じ WOP: OA0 と OB0 をオン（出力 011、マスク 011）
            Assert.Equal("00", (await Send("PCbbbb0SWOP011011ssss\r")).Substring(11, 2));
            SysPm.ap.wbPasswordEnabled = true;
            Assert.Equal(0, await SysPm.Com_PasswordWrite("s3cret"));

            // STAT reports the settings just written, station 0x1F (31) and 921600 baud. Alongside
            // them it reports values this test never wrote, such as the address, serial number and
            // antenna.
            Assert.True(await SysPm.Comm_S_Status_STAT());
            Assert.Equal(EmOpeMode.StandardMode, SysPm.rap.wOpeMode);
            Assert.Equal(31, SysPm.rap.wStationNo);
            Assert.Equal(EmBaudRate.BaudRate921600, SysPm.rap.wBaudRate422);
            Assert.Equal(EmAntenna.RFIDReaderUHF, SysPm.rap.wAnt0);
            Assert.Equal("192.168.1.20", SysPm.rap.wIPv4Address);
            Assert.Equal("00000001", SysPm.rap.rbSER);
            Assert.True(SysPm.rap.wbPasswordEnabled);
            Assert.Equal(1, SysPm.rap.riPWLength);         // パスワードあり: 状態タブで「設定済み」
            // バックアップ／リストアはパラメータ版数を16進で読む
            Assert.True(int.TryParse(SysPm.rap.rbPRMV, System.Globalization.NumberStyles.HexNumber, null, out _));

            // DYNA reports the live state: the current interface, the antenna on port 0, and the
            // outputs switched on by the WOP above. OA1 was not turned on and stays off.
            Assert.True(await SysPm.Comm_S_Status_DYNA());
            Assert.Equal(EmConnect.IPv4, SysPm.rap.rNowIF);
            Assert.Equal(EmANTCN.UHF, SysPm.rap.rbANTCN0);
            Assert.True(SysPm.rap.rbOA0);
            Assert.True(SysPm.rap.rbOB0);
            Assert.False(SysPm.rap.rbOA1);
            Assert.True(SysPm.rap.rbOS);
        }
    }
}
