// Stand-in for the RFID reader controller: the TCP listeners (127.0.0.1, and ::1 on the same port
// where the machine has it) and the framing of requests.
// PC frames are framed by their length field (binary UPD packets may hold CR); "::" frames end
// at CR. Each frame is handed to the Controller, whose answer is sent back.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    public sealed class StandInServer : IDisposable
    {
        private readonly TcpListener listener;
        private TcpListener listener6;             // ::1（なければ null）
        private volatile bool running;
        private readonly List<Socket> clients = new List<Socket>();
        public Controller Controller { get; }
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        /// <summary>Whether it also listens on ::1.</summary>
        public bool IPv6 => listener6 != null;
        /// <summary>When set, no reply is sent (the tool's no-reply path).</summary>
        public volatile bool Silent;
        /// <summary>When set, the next PC reply goes out with a wrong checksum.</summary>
        public volatile bool CorruptNextChecksum;

        // 登録してから取得する（フィールド初期化子は静的コンストラクタ本体より先に走る）
        public static readonly Encoding Enc = ShiftJis();
        private static Encoding ShiftJis()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding("shift_jis");
        }

        public StandInServer(int port = 2020, string password = null)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            Controller = new Controller(password);
        }

        public void Start()
        {
            listener.Start();
            running = true;
            new Thread(() => AcceptLoop(listener)) { IsBackground = true, Name = "StandIn-Accept" }.Start();
            try
            {
                // IPv6 の接続用に ::1 でも同じポートで待つ（::1 のない機械では IPv4 だけ）
                var l6 = new TcpListener(IPAddress.IPv6Loopback, Port);
                l6.Start();
                listener6 = l6;
                new Thread(() => AcceptLoop(l6)) { IsBackground = true, Name = "StandIn-Accept6" }.Start();
            }
            catch (SocketException) { }
        }

        private void AcceptLoop(TcpListener l)
        {
            while (running)
            {
                Socket s;
                try { s = l.AcceptSocket(); } catch { return; }
                lock (clients) { clients.RemoveAll(c => !c.Connected); clients.Add(s); }
                new Thread(() => Serve(s)) { IsBackground = true, Name = "StandIn-Client" }.Start();
            }
        }

        private void Serve(Socket s)
        {
            using (s)
            {
                var buf = new List<byte>();
                var rx = new byte[4096];
                string password = Controller.LoginPassword;    // 設定 use_password / password
                bool loggedIn = password == null;
                if (!loggedIn) s.Send(new byte[] { 0xFF, 0xFB, 0x01, 0xFF, 0xFB, 0x03 });  // telnet風の開始
                var line = new StringBuilder();
                while (running)
                {
                    int n;
                    try { n = s.Receive(rx); } catch { return; }
                    if (n <= 0) return;
                    if (!loggedIn)
                    {
                        // パスワード入力: CRまでを1行として照合する
                        for (int i = 0; i < n; i++)
                        {
                            if (rx[i] == 0x04) return;     // EOT: 取消
                            if (rx[i] != '\r') { line.Append((char)rx[i]); continue; }
                            string entered = line.ToString(); line.Clear();
                            if (entered.Length == 0) { s.Send(Enc.GetBytes("\r\nPassword: ")); }
                            else if (entered == password) { loggedIn = true; s.Send(Enc.GetBytes("\r\nAccess granted\r\n")); }
                            else s.Send(Enc.GetBytes("\r\nAccess denied\r\nPassword: "));
                        }
                        continue;
                    }
                    for (int i = 0; i < n; i++) buf.Add(rx[i]);
                    byte[] frame;
                    while ((frame = NextFrame(buf)) != null)
                    {
                        byte[] reply = Controller.Handle(frame);
                        if (reply == null || Silent) continue;
                        if (CorruptNextChecksum && reply.Length > 5 && reply[0] == 'P')
                        {
                            CorruptNextChecksum = false;
                            reply[reply.Length - 2] = (byte)(reply[reply.Length - 2] == '0' ? '1' : '0');
                        }
                        try { s.Send(reply); } catch { return; }
                    }
                }
            }
        }

        /// <summary>Cuts one whole frame from the front of buf, or returns null.</summary>
        internal static byte[] NextFrame(List<byte> buf)
        {
            // 先頭の 'P' / ':' 以外は捨てる
            while (buf.Count > 0 && buf[0] != 'P' && buf[0] != ':') buf.RemoveAt(0);
            if (buf.Count < 2) return null;
            int len;
            if (buf[0] == 'P')
            {
                if (buf.Count < 6) return null;
                len = Convert.ToInt32(Enc.GetString(buf.GetRange(2, 4).ToArray()), 16) + 3;
            }
            else
            {
                len = buf.IndexOf((byte)'\r') + 1;
                if (len == 0) return null;
            }
            if (buf.Count < len) return null;
            byte[] f = buf.GetRange(0, len).ToArray();
            buf.RemoveRange(0, len);
            return f;
        }

        public void Dispose()
        {
            running = false;
            try { listener.Stop(); listener6?.Stop(); } catch { }
            lock (clients)
                foreach (Socket s in clients) try { s.Close(); } catch { }   // 接続も切る
        }
    }
}
