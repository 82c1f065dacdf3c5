/*
 * Checks Communication's frame helpers without a link. Comm_InternalCommandSet fills a request's
 * length, station digit and checksum in place. CalculateSumCheck gives the two-digit check of a
 * colon frame. ErrCode2ErrString turns result codes into distinct text.
 */
using System.Text;
using DS60MUComm;
using Xunit;

namespace DS60MUApp.Tests
{
    public class FrameTests
    {
        [Fact]
        public void InternalCommandGetsLengthAndChecksum()
        {
            Communication.i_Com_StationNum = 0;
            string req = "PCcccc0SCHKCKSU\r";
            byte[] b = Encoding.ASCII.GetBytes(req);
            Communication.Comm_InternalCommandSet(b, req.Length);
            string s = Encoding.ASCII.GetString(b);

            Assert.Equal("000D", s.Substring(2, 4));        // 16 - 3
            int sum = 0;
            // The checksum is the sum of bytes from index 2 up to the four checksum characters and
            // CR, kept to 16 bits and written as four uppercase hex digits.
            for (int i = 2; i < b.Length - 5; i++) sum += b[i];
            Assert.Equal((sum & 0xFFFF).ToString("X4"), s.Substring(b.Length - 5, 4));
            Assert.Equal('\r', s[s.Length - 1]);
        }

        [Fact]
        public void StationNumberIsWrittenIntoTheFrame()
        {
            // The station number is static, so the finally block puts it back to 0 for the tests
            // that follow.
            Communication.i_Com_StationNum = 0xB;
            try
            {
                string req = "PCcccc0SDSCCKSU\r";
                byte[] b = Encoding.ASCII.GetBytes(req);
                Communication.Comm_InternalCommandSet(b, req.Length);
                // Station 0xB appears as the single hex digit 'B' at index 6.
                Assert.Equal((byte)'B', b[6]);
            }
            finally { Communication.i_Com_StationNum = 0; }
        }

        [Fact]
        public void ColonFrameChecksumIsTwosComplementOfBodySum()
        {
            // "::00$" の応答 ::00$7C と同じ計算
            Assert.Equal("7C", Communication.CalculateSumCheck("::00$", 3, 5));
            Assert.Throws<System.ArgumentException>(() => Communication.CalculateSumCheck("", 3, 5));
        }

        [Fact]
        public void ResultCodeIsShownAsItsText()
        {
            // 応答の結果コードは埋め込みリソースの文言で表示される
            string text = Communication.ErrCode2ErrString("10");
            Assert.False(string.IsNullOrEmpty(text));
            Assert.NotEqual(text, Communication.ErrCode2ErrString("20"));
        }
    }
}
