// Stand-in for the RFID reader controller: the in-memory store of its settings and state, with
// the status replies (STS STAT / STS DYNA) and the log derived from it. Key names and value words
// are those the tool's own readers and writers use (SysPm.cs, SysPm.PortSettings.cs,
// SysPm.EthernetOtherAndReaderRead.cs, REQ_Packet.cs); the STAT/DYNA codes are those its parsers
// decode (SysPm.StatusStat.cs, SysPm.DynamicStatusAndDefaults.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
    public partial class Controller
    {
        /// <summary>The settings RDC reads and WRC writes: key → value word. Lock it to change it.</summary>
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        // 工場出荷時の設定（INIで戻る）
        private static readonly string[] Defaults =
        {
            "operation_mode=OPE_MODE_STANDARD",
            "connect_ant0=CONNECT_ANT_UHF", "use_ext_power_supply0=EXT_POWER_DISABLE",
            "ant_mode0=ANT_MODE_UHF_DIRECT", "occupy_uhf_if0=UHF_IF_ETHER_PORT0",
            "connect_ant1=CONNECT_ANT_NONE", "use_ext_power_supply1=EXT_POWER_DISABLE",
            "ant_mode1=ANT_MODE_MICRO", "occupy_uhf_if1=UHF_IF_ETHER_PORT1",
            "comm_start=COMM_START_ON_DEMAND", "resp_send=RESP_SEND_AUTO", "compati_if=COMPATI_IF_RS232C",
            "uhf_com_config0.data_len=DATA_BIT_8", "uhf_com_config0.parity=PARITY_EVEN",
            "uhf_com_config0.stop_bit=STOP_BIT_1", "uhf_com_config0.sta_num=00",
            "uhf_com_config0.baudrate=BPS_115200", "uhf_com_config0.line_mode=LINE_MODE_4",
            "uhf_com_config0.terminator=TERMINATOR_ENABLE", "uhf_com_config0.resp_send=RESP_SEND_AUTO",
            "uhf_com_config1.data_len=DATA_BIT_8", "uhf_com_config1.parity=PARITY_EVEN",
            "uhf_com_config1.stop_bit=STOP_BIT_1", "uhf_com_config1.sta_num=00",
            "uhf_com_config1.baudrate=BPS_115200", "uhf_com_config1.line_mode=LINE_MODE_4",
            "uhf_com_config1.terminator=TERMINATOR_ENABLE", "uhf_com_config1.resp_send=RESP_SEND_AUTO",
            "micro_uhf_compati_config0.id_code_adr=04", "micro_uhf_compati_config0.adr_offset=+0000",
            "micro_uhf_compati_config1.id_code_adr=04", "micro_uhf_compati_config1.adr_offset=+0000",
            "rs_232c_config.data_len=DATA_BIT_8", "rs_232c_config.parity=PARITY_NONE",
            "rs_232c_config.stop_bit=STOP_BIT_1", "rs_232c_config.baud_rate=BPS_9600",
            "rs_232c_config.flow_control=FLOW_CONTROL_OFF",
            "rs422_config.data_len=DATA_BIT_8", "rs422_config.parity=PARITY_NONE",
            "rs422_config.stop_bit=STOP_BIT_1", "sta_num=00", "rs422_config.baud_rate=BPS_9600",
            "rs422_config.line_mode=LINE_MODE_2", "rs422_config.terminator=TERMINATOR_DISABLE",
            "ethernet_config.use_ip_v4=IP_V4_ENABLE", "ethernet_config.ip_v4_adr=C0A80114",
            "ethernet_config.ip_v4_subnet=FFFFFF00", "ethernet_config.ip_v4_gateway=C0A80101",
            "ethernet_config.use_ip_v6=IP_V6_DISABLE", "ethernet_config.use_v6_ra=RA_DISABLE",
            "ethernet_config.ip_v6_adr_str=", "ethernet_config.ip_v6_prefix_len=40",
            "ethernet_config.ip_v6_gateway=", "ethernet_config.port0=PORT_ENABLE",
            "ethernet_config.port1=PORT_ENABLE",
            "use_password=PASSWORD_DISABLE", "password=",
            "use_trg_0=TRG_ENABLE", "use_trg_1=TRG_ENABLE", "use_run=RUN_ENABLE",
            "inter_code_timeout=01",
        };

        // 初期化しても変わらない本体情報
        // パラメータ版数はプロトコル版数と同じ2桁の16進（バックアップ／リストアが16進で読む）
        private const string Version = "1.00", ParamVersion = "01", ProtocolVersion = "01", Mac = "02-00-00-00-00-01";

        private int outputs;                             // WOP: bit0-3 = OA0-3, bit4-11 = OB0-7
        private readonly int inputs = 0;                 // I0-7 (no wiring in the stand-in)
        private DateTime clockValue = DateTime.Now, clockSetAt = DateTime.Now, bootAt = DateTime.Now;
        private DateTime lastRequest = DateTime.MinValue;

        public Controller(string password = null)
        {
            Reset();
            Settings["date"] = Now().ToString("yyMMdd", CultureInfo.InvariantCulture) + ((int)Now().DayOfWeek).ToString("00") + Now().ToString("HHmmss", CultureInfo.InvariantCulture);
            Settings["serial_number"] = "00000001";
            if (password != null) { Settings["use_password"] = "PASSWORD_ENABLE"; Settings["password"] = password; }
            AddLog("電源", "通知", "24V電源ON");
        }

        /// <summary>Settings back to their defaults (INI); date and serial number stay.</summary>
        private void Reset()
        {
            lock (Settings)
                foreach (string kv in Defaults)
                {
                    int i = kv.IndexOf('=');
                    Settings[kv.Substring(0, i)] = kv.Substring(i + 1);
                }
        }

        /// <summary>The password the telnet-style login asks for, or null when none is required.</summary>
        public string LoginPassword
        {
            get { lock (Settings) return S("use_password") == "PASSWORD_ENABLE" && S("password") != "" ? S("password") : null; }
        }

        private string S(string key) => Settings.TryGetValue(key, out string v) ? v : "";

        /// <summary>The controller's clock: the last written date plus the time since.</summary>
        private DateTime Now() => clockValue + (DateTime.Now - clockSetAt);

        /// <summary>date = yyMMdd + day of week (2) + HHmmss.</summary>
        private void SetClock(string date)
        {
            if (date.Length == 14 && DateTime.TryParseExact(date.Substring(0, 6) + date.Substring(8), "yyMMddHHmmss",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime t))
            { clockValue = t; clockSetAt = DateTime.Now; }
        }

        // ---- STS STAT: 67 keys ----

        private string Flag(string key, string word) => S(key) == word ? "1" : "0";
        private string Code(string key, params string[] words) => Math.Max(0, Array.IndexOf(words, S(key))).ToString();

        private static readonly string[] Bps = { "BPS_300", "BPS_600", "BPS_1200", "BPS_2400", "BPS_4800", "BPS_9600",
            "BPS_19200", "BPS_38400", "BPS_57600", "BPS_115200", "BPS_230400", "BPS_460800", "BPS_921600" };
        private string BpsCode(string key) => Math.Max(0, Array.IndexOf(Bps, S(key))).ToString();
        // パリティ: 0=偶数 1=奇数 2=なし
        private string Parity(string key) => Code(key, "PARITY_EVEN", "PARITY_ODD", "PARITY_NONE");

        /// <summary>"C0A80114" → "192.168.1.20".</summary>
        private string Dotted(string key)
        {
            string h = S(key);
            if (h.Length != 8 || !uint.TryParse(h, NumberStyles.HexNumber, null, out _)) return "";
            return string.Join(".", Enumerable.Range(0, 4).Select(i => Convert.ToInt32(h.Substring(i * 2, 2), 16)));
        }

        /// <summary>ID code address → CHGPnAD code (address = 4 + 2 × code).</summary>
        private string AddrCode(string key)
        {
            int a = int.TryParse(S(key), NumberStyles.HexNumber, null, out int v) ? v : 4;
            return Math.Clamp((a - 4) / 2, 0, 6).ToString();
        }

        private string StatusStat()
        {
            var l = new List<string>
            {
                "PS=0", "OP=" + Flag("operation_mode", "OPE_MODE_COMPATI"), "STA=" + S("sta_num"),
                "CA0=" + Code("connect_ant0", "CONNECT_ANT_NONE", "CONNECT_ANT_MICRO", "CONNECT_ANT_UHF"),
                "CA1=" + Code("connect_ant1", "CONNECT_ANT_NONE", "CONNECT_ANT_MICRO", "CONNECT_ANT_UHF"),
                "AM0=" + Code("ant_mode0", "ANT_MODE_MICRO", "ANT_MODE_UHF_CONV", "ANT_MODE_UHF_DIRECT", "ANT_MODE_COMBINED"),
                "AM1=" + Code("ant_mode1", "ANT_MODE_MICRO", "ANT_MODE_UHF_CONV", "ANT_MODE_UHF_DIRECT", "ANT_MODE_COMBINED"),
                "INTRG0=" + Flag("use_trg_0", "TRG_ENABLE"), "INTRG1=" + Flag("use_trg_1", "TRG_ENABLE"),
                "OUTRUN=" + Flag("use_run", "RUN_ENABLE"),
                "VER=" + Version, "PRMV=" + ParamVersion, "PRCV=" + ProtocolVersion, "MAC=" + Mac, "SER=" + S("serial_number"),
                "PS0=" + Flag("use_ext_power_supply0", "EXT_POWER_ENABLE"),
                "IF0=" + Code("occupy_uhf_if0", "UHF_IF_RS232C", "UHF_IF_RS422", "UHF_IF_ETHER_PORT0", "UHF_IF_ETHER_PORT1"),
                "PS1=" + Flag("use_ext_power_supply1", "EXT_POWER_ENABLE"),
                "IF1=" + Code("occupy_uhf_if1", "UHF_IF_RS232C", "UHF_IF_RS422", "UHF_IF_ETHER_PORT0", "UHF_IF_ETHER_PORT1"),
                "COM=" + Code("comm_start", "COMM_START_ON_DEMAND", "COMM_START_RESIDENCE", "COMM_START_REGISTRATION", "COMM_START_ANT_SCAN"),
                "RES=" + Flag("resp_send", "RESP_SEND_ON_REQUEST"),
                "CMPTIF=" + Flag("compati_if", "COMPATI_IF_RS422"),
            };
            for (int p = 0; p < 2; p++)
            {
                string c = "uhf_com_config" + p + ".", k = "UHFP" + p;
                l.Add(k + "DL=" + Flag(c + "data_len", "DATA_BIT_8"));
                l.Add(k + "PR=" + Parity(c + "parity"));
                l.Add(k + "SB=" + Flag(c + "stop_bit", "STOP_BIT_2"));
                l.Add(k + "ST=" + S(c + "sta_num"));
                l.Add(k + "BR=" + BpsCode(c + "baudrate"));
                l.Add(k + "LN=" + Flag(c + "line_mode", "LINE_MODE_2"));
                l.Add(k + "TR=" + Flag(c + "terminator", "TERMINATOR_ENABLE"));
                l.Add(k + "RS=" + Flag(c + "resp_send", "RESP_SEND_ON_REQUEST"));
            }
            for (int p = 0; p < 2; p++)
            {
                l.Add("CHGP" + p + "AD=" + AddrCode("micro_uhf_compati_config" + p + ".id_code_adr"));
                l.Add("CHGP" + p + "OF=" + S("micro_uhf_compati_config" + p + ".adr_offset"));
            }
            l.AddRange(new[]
            {
                "232CDL=" + Flag("rs_232c_config.data_len", "DATA_BIT_8"), "232CPR=" + Parity("rs_232c_config.parity"),
                "232CSB=" + Flag("rs_232c_config.stop_bit", "STOP_BIT_2"), "232CBR=" + BpsCode("rs_232c_config.baud_rate"),
                "232CFC=" + Flag("rs_232c_config.flow_control", "FLOW_CONTROL_HARDWARE"),
                "422DL=" + Flag("rs422_config.data_len", "DATA_BIT_8"), "422PR=" + Parity("rs422_config.parity"),
                "422SB=" + Flag("rs422_config.stop_bit", "STOP_BIT_2"), "422BR=" + BpsCode("rs422_config.baud_rate"),
                "422LN=" + Flag("rs422_config.line_mode", "LINE_MODE_2"), "422TR=" + Flag("rs422_config.terminator", "TERMINATOR_ENABLE"),
                "IPV4EN=" + Flag("ethernet_config.use_ip_v4", "IP_V4_ENABLE"), "IPV4AD=" + Dotted("ethernet_config.ip_v4_adr"),
                "IPV4SM=" + Dotted("ethernet_config.ip_v4_subnet"), "IPV4DG=" + Dotted("ethernet_config.ip_v4_gateway"),
                "IPV6EN=" + Flag("ethernet_config.use_ip_v6", "IP_V6_ENABLE"), "IPV6RA=" + Flag("ethernet_config.use_v6_ra", "RA_ENABLE"),
                "IPV6AD=" + S("ethernet_config.ip_v6_adr_str"), "IPV6PF=" + S("ethernet_config.ip_v6_prefix_len"),
                "IPV6DG=" + S("ethernet_config.ip_v6_gateway"),
                "IPP0EN=" + Flag("ethernet_config.port0", "PORT_ENABLE"), "IPP1EN=" + Flag("ethernet_config.port1", "PORT_ENABLE"),
                "ETHPW=" + Flag("use_password", "PASSWORD_ENABLE"), "ETHPWL=" + (S("password") != "" ? "1" : "0"), "CDTO=" + S("inter_code_timeout"),
            });
            return string.Join(",", l);
        }

        // ---- STS DYNA: 49 keys ----

        private string StatusDyna()
        {
            const string never = "1900/01/00 00:00:00";
            string last = lastRequest == DateTime.MinValue ? never : Stamp(lastRequest);
            TimeSpan up = DateTime.Now - bootAt;
            var l = new List<string>
            {
                "ANTCN0=" + Code("connect_ant0", "CONNECT_ANT_NONE", "CONNECT_ANT_MICRO", "CONNECT_ANT_UHF"),
                "ANTCN1=" + Code("connect_ant1", "CONNECT_ANT_NONE", "CONNECT_ANT_MICRO", "CONNECT_ANT_UHF"),
                "ETHL=0", "BAT=0", "ERR=00", "NT=" + Stamp(Now()),
                "UT=" + ((int)up.TotalHours).ToString("00") + up.ToString(@"\:mm\:ss"), "RSTR=0",
                "232S=" + never, "232R=" + never, "422S=" + never, "422R=" + never,
                "ET0S=" + last, "ET0R=" + last, "ET1S=" + never, "ET1R=" + never,
                "AT0S=" + never, "AT0R=" + never, "AT1S=" + never, "AT1R=" + never,
                "COMIF=3",       // この接続はLAN（TCP）
            };
            for (int i = 0; i < 8; i++) l.Add("I" + i + "=" + ((inputs >> i) & 1));
            for (int i = 0; i < 4; i++) l.Add("OA" + i + "=" + ((outputs >> i) & 1));
            for (int i = 0; i < 8; i++) l.Add("OB" + i + "=" + ((outputs >> (4 + i)) & 1));
            l.AddRange(new[] { "PWR=1", "RUN=1", "USB=0", "AT0=0", "AT1=0", "SD=0", "RD=0", "ER=0" });
            return string.Join(",", l);
        }

        private static string Stamp(DateTime t) => t.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);

        // ---- ログ ----

        /// <summary>Log entries, each a JSON object as the Log tab parses it (no commas inside values).</summary>
        public readonly List<string> LogEntries = new List<string>();
        private int logCounter;

        /// <summary>viaLan: the event came from a command on this (LAN) link.</summary>
        private void AddLog(string kind, string level, string contents, bool viaLan = false)
        {
            lock (LogEntries)
            {
                string e = "{\"kind\":\"" + kind + "\",\"time\":\"" + Stamp(Now()) + "\",\"level\":\"" + level
                    + "\",\"counter\":\"" + (++logCounter) + "\",";
                if (viaLan) e += "\"command_if\":\"イーサネット ポート0\",\"command_io\":\"入力\",";
                LogEntries.Add(e + "\"contents\":\"" + contents + "\"}");
            }
        }
    }
}
