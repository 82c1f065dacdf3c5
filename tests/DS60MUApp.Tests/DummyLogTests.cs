/*
 * Drives the log-read exchange through Comm_Accsess_Dummy with no link. It asks for the entry
 * count with LGS, then reads entries with LRN until the reply's end flag is set, and finishes with
 * LGE. Each request is framed in place by Comm_InternalCommandSet and encoded as Shift-JIS.
 */
using System;
using System.Text;
using DS60MUComm;
using Xunit;

namespace DS60MUApp.Tests
{
    public class DummyLogTests
    {
        // UserControl_Log.Access_Controller_Sub が作るのと同じ要求をダミーに渡す
        private static string Dummy(string cmd)
        {
            var enc = Encoding.GetEncoding("shift_jis");
            byte[] b = enc.GetBytes(cmd);
            Communication.Comm_InternalCommandSet(b, cmd.Length);
            return enc.GetString(Communication.Comm_Accsess_Dummy(b));
        }

        [Fact]
        public void DummyModeLogReadGivesEveryEntryThenTheEndFlag()
        {
            string lgs = Dummy("PCbbbb0SLGSssss\r");
            Assert.Equal("LGS", lgs.Substring(8, 3));
            // Characters 13 to 17 of the LGS reply hold the entry count as five hex digits.
            int count = Convert.ToInt32(lgs.Substring(13, 5), 16);

            int read = 0;
            while (true)
            {
                string r = Dummy("PCbbbb0SLRNssss\r");
                Assert.Equal("00", r.Substring(11, 2));
                // A reply shorter than 20 characters, or a '1' at index 13, ends the loop.
                // Otherwise the Base64 entry runs from index 14 up to the last five characters,
                // which are the four-digit checksum and the CR.
                if (r.Length < 20 || r.Substring(13, 1) == "1") break;
                string json = Encoding.UTF8.GetString(Convert.FromBase64String(r.Substring(14, r.Length - 19)));
                Assert.Contains("\"time", json);
                read++;
                Assert.True(read <= count);
            }
            Assert.Equal(8, read);      // ダミーのログは8件
            Assert.Equal("LGE", Dummy("PCbbbb0SLGEssss\r").Substring(8, 3));
        }
    }
}
