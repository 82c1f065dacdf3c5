// Stand-in for the UHF reader/writers behind the controller's two antenna ports (reached through
// CRW) and for the tags answered through raw "::" frames. Written from the tool's callers
// (SysPm.3/4/5/11/12/13, the reader search window, the EPC read/write, PG, tag access test and
// tag backup/restore screens, Communication.Comm_Accsess_Ether), not from any product
// documentation. Every answer is built from the memory held here: the reader's setting blocks,
// the tag's EPC bank, the tag's memory.
//
// Reply lines ("::" + station + port/antenna, then a mark, then a checksum):
//   '$' = accepted (ack), '#' = done (+ echo of the request after '?' + data as hex),
//   '&' = one tag's EPC, '%' = refused (+ command code 2 + error code 2).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceStandIn
{
    public class ReaderWriter
    {
        public int Port { get; }

        /// <summary>Connection blocks (D0 reads, D1 writes). "0": model name 4 + version 4 (ASCII);
        /// "1": baud (00..05 = 9600..230400), data bits (00 = 7, 01 = 8), parity (00 N, 01 E, 02 O),
        /// stop bits (00 = 1, 01 = 2), wire, terminator, station; "2": reserved.</summary>
        public readonly Dictionary<string, byte[]> Conn = new Dictionary<string, byte[]>
        {
            ["0"] = "DS101.00".Select(c => (byte)c).ToArray(),
            ["1"] = new byte[] { 0x04, 0x01, 0x01, 0x00, 0x00, 0x00, 0x00 },
            ["2"] = new byte[7],
        };

        /// <summary>Operation blocks (D2 reads, D3 writes), key = block + bank. "20": 7 channel
        /// switches + 00 + power code; "3b": mode, 3 reserved, time (4, LE), stop delay (2, LE),
        /// repeat count (2, LE); "4b": mask on/off, target, action, bank; "5b": select, session,
        /// target, Q, adjust.</summary>
        public readonly Dictionary<string, byte[]> Op = new Dictionary<string, byte[]>
        {
            ["20"] = new byte[] { 1, 1, 1, 1, 1, 1, 1, 0, 0 },
            ["30"] = new byte[] { 0, 0, 0, 0, 0xFF, 0xFF, 0xFF, 0xFF, 0, 0, 0xFF, 0xFF },
            ["31"] = new byte[] { 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0 },
            ["40"] = new byte[] { 0, 0, 0, 1 },
            ["41"] = new byte[] { 0, 0, 0, 1 },
            ["50"] = new byte[] { 0, 0, 2, 0, 0 },
            ["51"] = new byte[] { 0, 0, 0, 0, 0 },
        };

        /// <summary>The tag in the field: its EPC bank (CRC 2, PC 2, EPC up to 16); null = no tag.
        /// The PC's top 5 bits give the EPC length in words.</summary>
        public byte[] EpcBank = { 0, 0, 0x30, 0x00, 0xE2, 0x00, 0x00, 0x17, 0x22, 0x0A, 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0, 0, 0, 0 };

        private const string Refused = "10";   // '%' の異常コード
        private string pending = "";           // 次の継続ポーリングで返す行
        private string last = "";              // ?71 で返す直前の結果行

        public ReaderWriter(int port) { Port = port; }

        /// <summary>CRW: prm = port(1) + timeout(hex4) + length(hex4) + inner "::" frame (with CR)
        /// or nothing (continuation poll). Returns the reply data after the result code:
        /// hex4 payload size + payload ("::" lines each ending CR).</summary>
        public string Crw(string prm)
        {
            string lines = "";
            lock (this)
            {
                try
                {
                    int len = Convert.ToInt32(prm.Substring(5, 4), 16);
                    if (len == 0) { lines = pending; pending = ""; }
                    else lines = Request(prm.Substring(9, len).TrimEnd('\r'));
                }
                catch (Exception) { }                  // 壊れた要求には何も返さない
            }
            return lines.Length.ToString("X4") + lines;
        }

        /// <summary>One inner frame (without CR). Reads answer ack + result at once; writes answer
        /// the ack now and the result at the next poll; another station's frame gets nothing.</summary>
        private string Request(string f)
        {
            int q = f.IndexOf('?');
            if (q < 4 || !Controller.ColonSumOk(f)) return "";
            string head = f.Substring(0, q);                       // "::" + 局番 + ポート
            if (Convert.ToInt32(head.Substring(2, q - 3), 16) != Conn["1"][6]) return "";
            string body = f.Substring(q + 1, f.Length - q - 3);    // '?'の後、サムを除く
            if (body == "71") return last;
            string cmd = body.Length < 2 ? body : body.Substring(0, 2);
            string result;
            try
            {
                switch (cmd)
                {
                    case "D0": case "D1": case "D2": case "D3": result = Block(head, body); break;
                    case "C4": result = ReadEpc(head, body); break;
                    case "B1": result = WriteEpc(head, body); break;
                    default: result = Line(head + "%" + cmd + Refused); break;
                }
            }
            catch (Exception) { result = Line(head + "%" + cmd + Refused); }
            last = result;
            string ack = Line(head + "$");
            if (cmd == "D1" || cmd == "D3" || cmd == "B1") { pending = result; return ack; }
            return ack + result;
        }

        /// <summary>D0/D1 "*" + block + addr4 + len4 + "H" [+ data]; D2/D3 the same with a bank
        /// digit after the block. A read returns the bytes from addr up to len or the block's end.</summary>
        private string Block(string head, string body)
        {
            bool op = body[1] == '2' || body[1] == '3';
            bool write = body[1] == '1' || body[1] == '3';
            string key = body.Substring(3, op ? 2 : 1);
            int h = 3 + key.Length;
            int addr = Convert.ToInt32(body.Substring(h, 4), 16);
            int n = Convert.ToInt32(body.Substring(h + 4, 4), 16);
            string echo = body.Substring(0, h + 9);
            if (body[2] != '*' || echo[h + 8] != 'H' || !(op ? Op : Conn).TryGetValue(key, out byte[] b) || addr >= b.Length)
                return Line(head + "%" + body.Substring(0, 2) + Refused);
            if (!write) return Line(head + "#" + echo + Convert.ToHexString(b, addr, Math.Min(n, b.Length - addr)));
            string data = body.Substring(h + 9);
            if (data.Length != n * 2 || addr + n > b.Length) return Line(head + "%" + body.Substring(0, 2) + Refused);
            Convert.FromHexString(data).CopyTo(b, addr);
            return Line(head + "#" + echo);
        }

        /// <summary>byte count (hex4, PC included) + PC + EPC as hex.</summary>
        private string Epc()
        {
            int n = Math.Min(2 + (EpcBank[2] >> 3) * 2, EpcBank.Length - 2);
            return n.ToString("X4") + Convert.ToHexString(EpcBank, 2, n);
        }

        /// <summary>C4 (read the EPC): an '&amp;' line for the tag, then '#'. No tag: '#' only.</summary>
        private string ReadEpc(string head, string body)
        {
            string end = Line(head + "#" + body);
            if (EpcBank == null) return end;
            return Line(head + "&" + body.Substring(0, 8) + "1" + Epc()) + end;
        }

        /// <summary>B1 (write the EPC bank): "B10*1111" + addr2 + count2 + "H" + EPC length(hex4) +
        /// EPC of the tag to write + data. The tag whose EPC matches is written and reported by an
        /// '&amp;' line; no such tag: '#' only.</summary>
        private string WriteEpc(string head, string body)
        {
            int addr = Convert.ToInt32(body.Substring(8, 2), 16);
            int cnt = Convert.ToInt32(body.Substring(10, 2), 16);
            int epcLen = Convert.ToInt32(body.Substring(13, 4), 16);
            string epc = body.Substring(17, epcLen * 2);
            string data = body.Substring(17 + epcLen * 2);
            string end = Line(head + "#" + body.Substring(0, 13));
            if (EpcBank == null || epc != Epc().Substring(8)) return end;
            if (body[12] != 'H' || data.Length != cnt * 2 || addr + cnt > EpcBank.Length) return Line(head + "%B1" + Refused);
            Convert.FromHexString(data).CopyTo(EpcBank, addr);
            return Line(head + "&" + body.Substring(0, 8) + "1" + Epc()) + end;
        }

        private static string Line(string body) => Controller.WithSum(body) + "\r";
    }

    /// <summary>The tag reached by raw "::" frames ("::" + station + antenna + "?" + code ...):
    /// every request is accepted ('$') and then answered ('#' done / '%' refused).</summary>
    public class TagResponder
    {
        /// <summary>The tag's memory: code 10 reads it, code 20 writes it (7552 bytes, the access
        /// test's limit).</summary>
        public readonly byte[] Memory = Enumerable.Range(0, 7552).Select(i => (byte)(i * 7 + (i >> 8))).ToArray();

        private const string Refused = "10";
        private string last;                   // ?71 で返す直前の結果行

        /// <summary>frame: a raw "::" frame without CR. Returns the reply lines, each without CR.</summary>
        public List<string> Answer(string frame)
        {
            int q = frame.IndexOf('?');
            if (q < 4) return new List<string>();
            string head = frame.Substring(0, q);
            string body = frame.Substring(q + 1, frame.Length - q - 3);
            string code = body.Length < 2 ? body : body.Substring(0, 2);
            string result;
            lock (this)
            {
                try
                {
                    switch (code)
                    {
                        case "70": result = head + "#70"; break;                 // リセット
                        case "71": result = last ?? head + "%71" + Refused; break; // 応答要求: 直前の結果
                        case "10": result = Access(head, body, false); break;
                        case "20": result = Access(head, body, true); break;
                        default: result = head + "%" + code + Refused; break;
                    }
                }
                catch (Exception) { result = head + "%" + code + Refused; }
                if (code != "71") last = result;
            }
            return new List<string> { Controller.WithSum(head + "$"), Controller.WithSum(result) };
        }

        /// <summary>10 / 20 + "**" + attribute + addr4 + len4 + "H" [+ data]: '#' + echo (without
        /// the written data) [+ the bytes read as hex].</summary>
        private string Access(string head, string body, bool write)
        {
            int addr = Convert.ToInt32(body.Substring(5, 4), 16);
            int n = Convert.ToInt32(body.Substring(9, 4), 16);
            string echo = body.Substring(0, 14);
            string data = body.Substring(14);
            if (body.Substring(2, 2) != "**" || echo[13] != 'H' || addr + n > Memory.Length || (write && data.Length != n * 2))
                return head + "%" + body.Substring(0, 2) + Refused;
            if (!write) return head + "#" + echo + Convert.ToHexString(Memory, addr, n);
            Convert.FromHexString(data).CopyTo(Memory, addr);
            return head + "#" + echo;
        }
    }
}
