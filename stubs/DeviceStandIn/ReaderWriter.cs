// Stand-in for the UHF reader/writers behind the controller's two antenna ports (reached through
// CRW) and for the tags answered through raw "::" frames. Written from the tool's callers
// (the SysPm reader-writer parts, the reader search window, the EPC read/write, PG, tag access test and
// tag backup/restore screens, Communication.Comm_Accsess_Ether), not from any product
// documentation. Every answer is built from the memory held here: the reader's setting blocks,
// the tag's EPC bank, the memory of the tag on each antenna, the controller's RFID control memory.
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
        /// stop bits (00 = 1, 01 = 2), wire, terminator, station; "2": byte 2 = response method
        /// (00 automatic, 01 response request), the rest reserved.</summary>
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
        /// the ack now and the result at the next poll; another station's frame gets nothing. A
        /// reader set to the response-request method (block 2, byte 2 = 01) answers the ack only
        /// and gives the result when asked with ?71.</summary>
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
            if (Conn["2"][2] == 1) return ack;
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

    /// <summary>A memory and the address ranges in it that exist and that may be written.</summary>
    public class Memory
    {
        public readonly byte[] Bytes;
        private readonly (int lo, int hi)[] areas, writable;

        public Memory(int size, (int, int)[] areas, (int, int)[] writable)
        {
            Bytes = new byte[size]; this.areas = areas; this.writable = writable;
        }

        /// <summary>null when addr .. addr+n-1 lies in one area (in one writable area for a write);
        /// else the '%' error code: 12 = no such address, 30 = not writable.</summary>
        public string Refusal(int addr, int n, bool write) =>
            !In(areas, addr, n) ? "12" : write && !In(writable, addr, n) ? "30" : null;

        private static bool In((int lo, int hi)[] a, int addr, int n) => a.Any(r => addr >= r.lo && addr + n - 1 <= r.hi);
    }

    /// <summary>The tags reached by raw "::" frames ("::" + station + antenna + "?" + code ...), one
    /// on each antenna, and the RFID control memory the controller keeps beside them. Every request
    /// is accepted ('$') and then answered: '#' done, '%' + code + error code refused. The forms are
    /// those the PG tab builds and its DisplayResult reads (UserControl_PG.xaml.cs):
    ///   tag commands: code "**" attribute fields "H" [ID code 8 when attribute % 3 &gt; 0] [data];
    ///   the reply is '#' + the request up to 'H' [+ the bytes read as hex].
    ///   10 read, 1C short read (page × 32): addr4/page4 + len4 → + data; 12 ID code read → + ID code.
    ///   20 write, 2C short write: + len bytes; 22 ID code write: + 8 hex; 30 clear: + fill byte;
    ///   31 initialize: data area to 00.
    ///   13/14 tag → RFID memory, 23/24 RFID memory → tag, 40/41 tag → the other antenna's tag:
    ///   addr4 (tag) + len4 + send address4 (the other side); the verifying forms 14/24/41 check a
    ///   copy that cannot differ here.
    ///   50/52/60 check addr4 + len4 ("********" = the data area), 51/53 the tag; 50 and 53 add
    ///   their result byte (00 = no fault).
    ///   RFID memory: 15 read, 25 write, 35 clear: code + addr4 + len4 + "H" [+ data / fill byte],
    ///   reply '#' + the request up to 'H' [+ data]. 36 RFID memory to 00, 37 histories to 00,
    ///   55 self-diagnosis, 70 reset: '#' + code. 71: the last result again.
    /// Refused: 10 bad form, 12 no such address, 1A data length, 21 ID code not the tag's,
    /// 30 write to a read-only area.</summary>
    public class TagResponder
    {
        private static readonly (int, int)[] RfidAreas = { (0, 0x1D7F), (0x8000, 0x807D), (0x9000, 0x9E0D), (0xA000, 0xA00E) };
        private const int DataBytes = 0x1D80, IdCode = 0x8040, Page = 32;

        /// <summary>The tag on each antenna: data 0000-1D7F, system area 8000-807D (free area
        /// 8000-803F, ID code 8040-8043, read-only counters 8044-8051, settings 8052-807D).</summary>
        public readonly Memory[] Tag = { NewTag(), NewTag() };

        /// <summary>RFID control memory: the tag's ranges plus 9000-9E0D (operation, histories
        /// 90A0-9D81) and A000-A00E, all writable.</summary>
        public readonly Memory Rfid = new Memory(0xA00F, RfidAreas, RfidAreas);

        private const string BadForm = "10", BadLength = "1A", NoTag = "21";
        private string last;                   // ?71 で返す直前の結果

        private static Memory NewTag()
        {
            var m = new Memory(0x807E, new[] { (0, 0x1D7F), (0x8000, 0x807D) }, new[] { (0, 0x1D7F), (0x8000, 0x8043), (0x8052, 0x807D) });
            for (int i = 0; i < DataBytes; i++) m.Bytes[i] = (byte)(i * 7 + (i >> 8));
            return m;
        }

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
                if (code == "71") result = last ?? "%71" + BadForm;      // 応答要求: 直前の結果
                else
                {
                    try { result = Command(head[q - 1] - '0', code, body); }
                    catch (Exception) { result = "%" + BadForm; }
                    if (result[0] == '%') result = "%" + code + result.Substring(1);
                    last = result;
                }
            }
            return new List<string> { Controller.WithSum(head + "$"), Controller.WithSum(head + result) };
        }

        /// <summary>One request on antenna ant: '#' + reply, or '%' + error code.</summary>
        private string Command(int ant, string code, string body)
        {
            switch (code)
            {
                case "70": case "55": return "#" + code;                            // リセット / 自己診断
                case "36": Array.Clear(Rfid.Bytes); return "#36";                    // RFID制御の初期化
                case "37": Array.Clear(Rfid.Bytes, 0x90A0, 0x9D82 - 0x90A0); return "#37";   // 履歴の初期化
                case "15": case "25": case "35": return Control(code, body);
            }
            Memory tag = Tag[ant];
            int h = body.IndexOf('H');
            if (body.Substring(2, 2) != "**" || h < 5) return "%" + BadForm;
            string echo = body.Substring(0, h + 1), rest = body.Substring(h + 1), fields = body.Substring(5, h - 5);
            int[] f = fields == "********" ? new[] { 0, DataBytes }
                : Enumerable.Range(0, fields.Length / 4).Select(i => Convert.ToInt32(fields.Substring(i * 4, 4), 16)).ToArray();
            if ((body[4] - '0') % 3 > 0)       // 属性でIDコード指定: IDコードが一致するタグだけが応答する
            {
                if (rest.Substring(0, 8) != Convert.ToHexString(tag.Bytes, IdCode, 4)) return "%" + NoTag;
                rest = rest.Substring(8);
            }
            switch (code)
            {
                case "10": return Read(tag, echo, f[0], f[1]);
                case "1C": return Read(tag, echo, f[0] * Page, f[1]);
                case "12": return Read(tag, echo, IdCode, 4);
                case "20": return Write(tag, echo, f[0], f[1], rest);
                case "2C": return Write(tag, echo, f[0] * Page, f[1], rest);
                case "22": return Write(tag, echo, IdCode, 4, rest);
                case "30": return Fill(tag, echo, f[0], f[1], rest);
                case "31": return Fill(tag, echo, 0, DataBytes, "00");
                case "13": case "14": return Copy(tag, f[0], Rfid, f[2], f[1], echo);
                case "23": case "24": return Copy(Rfid, f[2], tag, f[0], f[1], echo);
                case "40": case "41": return Copy(tag, f[0], Tag[1 - ant], f[2], f[1], echo);
                case "50": case "52": case "60": return Check(tag, echo, f[0], f[1], code == "50" ? "00" : "");
                case "51": case "53": return Check(tag, echo, 0, DataBytes, code == "53" ? "00" : "");
                default: return "%" + BadForm;
            }
        }

        /// <summary>RFID memory: code + addr4 + len4 + "H" [+ data / fill byte].</summary>
        private string Control(string code, string body)
        {
            int addr = Convert.ToInt32(body.Substring(2, 4), 16), n = Convert.ToInt32(body.Substring(6, 4), 16);
            string echo = body.Substring(0, 11), data = body.Substring(11);
            if (echo[10] != 'H') return "%" + BadForm;
            return code == "15" ? Read(Rfid, echo, addr, n) : code == "25" ? Write(Rfid, echo, addr, n, data) : Fill(Rfid, echo, addr, n, data);
        }

        private static string Read(Memory m, string echo, int addr, int n) =>
            m.Refusal(addr, n, false) is string e ? "%" + e : "#" + echo + Convert.ToHexString(m.Bytes, addr, n);

        private static string Write(Memory m, string echo, int addr, int n, string data)
        {
            if (m.Refusal(addr, n, true) is string e) return "%" + e;
            if (data.Length != n * 2) return "%" + BadLength;
            Convert.FromHexString(data).CopyTo(m.Bytes, addr);
            return "#" + echo;
        }

        /// <summary>Clear: n bytes from addr set to the fill byte (2 hex).</summary>
        private static string Fill(Memory m, string echo, int addr, int n, string fill)
        {
            if (m.Refusal(addr, n, true) is string e) return "%" + e;
            if (fill.Length != 2) return "%" + BadLength;
            Array.Fill(m.Bytes, Convert.ToByte(fill, 16), addr, n);
            return "#" + echo;
        }

        private static string Copy(Memory from, int src, Memory to, int dst, int n, string echo)
        {
            if ((from.Refusal(src, n, false) ?? to.Refusal(dst, n, true)) is string e) return "%" + e;
            Array.Copy(from.Bytes, src, to.Bytes, dst, n);
            return "#" + echo;
        }

        /// <summary>Diagnosis of an area: it must exist; a memory held here has no faults to find.</summary>
        private static string Check(Memory m, string echo, int addr, int n, string result) =>
            m.Refusal(addr, n, false) is string e ? "%" + e : "#" + echo + result;
    }
}
