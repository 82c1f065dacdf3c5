// Stand-in for the RFID reader controller: the PC commands, answered from the in-memory store
// (Controller.Settings.cs) as the tool's own code builds the requests and parses the replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
    public partial class Controller
    {
        private List<string> logRead;            // LGS で取った読み出し分（LRNで1件ずつ）
        private int logNext;
        private List<string> backupChunks;       // BUS で作ったバックアップ（BUCで1塊ずつ）
        private int backupNext;
        private const int BackupChunkKeys = 8;

        private static readonly (string, string) Ok = ("00", "");

        /// <summary>Internal control paused by MRW0, resumed by MRW1.</summary>
        public bool Paused { get; private set; }

        /// <summary>Answers one PC command: (result code, data).</summary>
        private (string result, string data) Command(string cmd, byte[] frame)
        {
            lastRequest = DateTime.Now;
            if (cmd == "CRW") return ("00", ReaderWriters[Params(frame)[0] - '0'].Crw(Params(frame)));
            if (cmd == "UPD") return Update(frame);
            string prm = Params(frame);
            lock (Settings)
            {
                switch (cmd)
                {
                    case "MRW":                  // 内部制御の中断(0)/再開(1)
                        Paused = prm == "0";
                        return Ok;
                    case "CHK":                  // キープアライブ
                    case "DSC":                  // 切断
                    case "SRW":                  // 検索用の一時的なリーダー通信設定
                    case "RSI":                  // リストア開始(1)/終了(0)
                        return Ok;
                    case "RST":
                        outputs = 0;
                        bootAt = DateTime.Now;
                        AddLog("電源", "通知", "再起動", true);
                        return Ok;
                    case "INI":
                        Reset();
                        AddLog("設定", "通知", "初期化" + (prm == "1" ? "(拡張)" : ""), true);
                        return Ok;
                    case "STS":
                        if (prm == "STAT") return ("00", StatusStat());
                        if (prm == "DYNA") return ("00", StatusDyna());
                        return ("01", "");
                    case "RDC":
                        return ("00", string.Join(",", Items(prm).Select(k => k + "=" + (Settings.TryGetValue(k, out string v) ? v : "!01"))));
                    case "WRC":
                        return ("00", Write(prm));
                    case "WOP":
                        {
                            // 出力(hex3) + マスク(hex3): マスクのビットだけ変える
                            if (prm.Length < 6 || !int.TryParse(prm.Substring(0, 3), NumberStyles.HexNumber, null, out int o)
                                || !int.TryParse(prm.Substring(3, 3), NumberStyles.HexNumber, null, out int m))
                                return ("01", "");
                            outputs = ((outputs & ~m) | (o & m)) & 0xFFF;
                            return Ok;
                        }
                    case "LGC":
                        lock (LogEntries) LogEntries.Clear();
                        return Ok;
                    case "LGS":
                        lock (LogEntries) logRead = LogEntries.ToList();
                        logNext = 0;
                        return ("00", logRead.Count.ToString("X5"));
                    case "LRN":
                        // 先頭1文字: '1' = もうない、'0' = 続いて base64(UTF-8 JSON)
                        if (logRead == null || logNext >= logRead.Count) return ("00", "1");
                        return ("00", "0" + Convert.ToBase64String(Encoding.UTF8.GetBytes(logRead[logNext++])));
                    case "LGE":
                        logRead = null;
                        return Ok;
                    case "BUS":
                        {
                            // 初期値を持つ設定（＝INIで戻るもの）を key=value の塊にする
                            var keys = Defaults.Select(kv => kv.Substring(0, kv.IndexOf('='))).Where(Settings.ContainsKey).ToList();
                            backupChunks = new List<string>();
                            for (int i = 0; i < keys.Count; i += BackupChunkKeys)
                                backupChunks.Add(string.Join(",", keys.Skip(i).Take(BackupChunkKeys).Select(k => k + "=" + Settings[k])));
                            backupNext = 0;
                            return ("00", backupChunks.Count.ToString());
                        }
                    case "BUC":
                        if (backupChunks == null || backupNext >= backupChunks.Count) return Ok;   // 空 = 終わり
                        return ("00", backupChunks[backupNext++]);
                    default:
                        return ("01", "");
                }
            }
        }

        /// <summary>Non-empty items of a comma list (Com_TrigRunWrite ends its list with a comma).</summary>
        private static IEnumerable<string> Items(string prm) => prm.Split(',').Where(s => s.Length > 0);

        /// <summary>WRC: stores each key=value it holds; a key it does not hold comes back as key=!01.</summary>
        private string Write(string prm)
        {
            var reply = new List<string>();
            foreach (string item in Items(prm))
            {
                int i = item.IndexOf('=');
                string key = i < 0 ? item : item.Substring(0, i);
                if (i < 0 || !Settings.ContainsKey(key)) { reply.Add(key + "=!01"); continue; }
                string value = item.Substring(i + 1);
                Settings[key] = value;
                if (key == "date") SetClock(value);
                reply.Add(key + "=" + value);
            }
            AddLog("設定", "通知", "設定書き込み", true);
            return string.Join(",", reply);
        }

        /// <summary>UPD: total(hex4) + index(hex4) + size(hex4) + raw bytes; each packet is acknowledged.</summary>
        private (string, string) Update(byte[] frame)
        {
            string head = Enc.GetString(frame, 11, Math.Min(12, frame.Length - 16));
            if (head.Length < 12 || !int.TryParse(head.Substring(0, 4), NumberStyles.HexNumber, null, out int total)
                || !int.TryParse(head.Substring(4, 4), NumberStyles.HexNumber, null, out int index))
                return ("01", "");
            if (index == total - 1) lock (Settings) AddLog("ファームウェア", "通知", "ファームウェア更新", true);
            return Ok;
        }
    }
}
