// Stand-in for the RFID reader controller: answers each request frame from an in-memory store
// of the controller's settings and state, as the tool's own code builds and parses the frames.
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceStandIn
{
    public partial class Controller
    {
        private static Encoding Enc => StandInServer.Enc;

        /// <summary>One simulated UHF reader/writer on each antenna port (CRW pass-through).</summary>
        public readonly ReaderWriter[] ReaderWriters = { new ReaderWriter(0), new ReaderWriter(1) };
        /// <summary>Answers the raw "::" frames sent straight to the controller.</summary>
        public readonly TagResponder Tags = new TagResponder();

        /// <summary>Answers one whole frame; null means no answer (bad checksum or unknown).</summary>
        public byte[] Handle(byte[] frame)
        {
            if (frame[0] == ':')
            {
                string s = Enc.GetString(frame, 0, frame.Length - 1);   // CRを除く
                if (!ColonSumOk(s)) return null;
                var sb = new StringBuilder();
                foreach (string line in Tags.Answer(s)) sb.Append(line).Append('\r');
                return sb.Length == 0 ? null : Enc.GetBytes(sb.ToString());
            }
            if (!PcSumOk(frame)) return null;
            string cmd = Enc.GetString(frame, 8, 3);
            char station = (char)frame[6];
            var (result, data) = Command(cmd, frame);
            return Reply(cmd, result, data, station);
        }

        /// <summary>The parameters of a PC request: from [11] up to the checksum.</summary>
        internal static string Params(byte[] frame) => Enc.GetString(frame, 11, frame.Length - 16);

        /// <summary>PC + length + station + R + command + result + data + checksum + CR.</summary>
        public static byte[] Reply(string cmd, string result, string data, char station = '0')
        {
            byte[] b = Enc.GetBytes("PC0000" + station + "R" + cmd + result + data + "0000\r");
            FillLengthAndSum(b);
            return b;
        }

        /// <summary>[2..5] = hex4(n-3); [n-5..n-2] = hex4(sum of [2..n-6] &amp; 0xFFFF).</summary>
        public static void FillLengthAndSum(byte[] b)
        {
            int n = b.Length;
            Encoding.ASCII.GetBytes((n - 3).ToString("X4")).CopyTo(b, 2);
            Encoding.ASCII.GetBytes(Sum(b).ToString("X4")).CopyTo(b, n - 5);
        }

        private static int Sum(byte[] b)
        {
            int sum = 0;
            for (int i = 2; i < b.Length - 5; i++) sum += b[i];
            return sum & 0xFFFF;
        }

        public static bool PcSumOk(byte[] b)
        {
            if (b.Length < 16) return false;
            string field = Enc.GetString(b, b.Length - 5, 4);
            return int.TryParse(field, System.Globalization.NumberStyles.HexNumber, null, out int v) && v == Sum(b);
        }

        /// <summary>The "::" checksum: two's complement of the low byte of the sum after "::".</summary>
        public static string ColonSum(string body)
        {
            int sum = 0;
            for (int i = 2; i < body.Length; i++) sum += body[i];
            return ((byte)(-(sum & 0xFF))).ToString("X2");
        }

        /// <summary>s is a "::" frame without CR whose last two characters are its checksum.</summary>
        public static bool ColonSumOk(string s) =>
            s.Length >= 4 && ColonSum(s.Substring(0, s.Length - 2)) == s.Substring(s.Length - 2);

        /// <summary>Appends the checksum to a "::" line.</summary>
        public static string WithSum(string body) => body + ColonSum(body);
    }
}
