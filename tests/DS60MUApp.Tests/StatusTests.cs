using System.Threading.Tasks;
using Xunit;

namespace DS60MUApp.Tests
{
    public class StatusTests : System.IDisposable
    {
        public void Dispose() => DeviceLink.Close();

        [Fact]
        public async Task KeepAliveFrameIsAnswered()
        {
            DeviceLink.Open();
            var enc = System.Text.Encoding.GetEncoding("shift_jis");
            string req = "PCbbbb0SCHKssss\r";
            byte[] b = enc.GetBytes(req);
            DS60MUComm.Communication.Comm_InternalCommandSet(b, req.Length);
            byte[] r = await DS60MUComm.Communication.Comm_Access_Contoroller(b);
            Assert.StartsWith("PC000F0RCHK00", enc.GetString(r));
        }
    }
}
