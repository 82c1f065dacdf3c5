/*
 * Keeps one static link to the device, either a serial port (USB, RS-232C, RS-422) or a TCP socket
 * (IPv4, IPv6), chosen from SysPm.NowIF. A background thread reads raw bytes, and AnalyzeData cuts
 * them into "::" frames ending in CR and "PC" frames whose length is in their header. AddQueue
 * puts each frame on one of two concurrent queues, which RecieveWait polls. Comm_Open_Contoroller
 * opens the link, runs the password exchange on TCP, checks device status and starts the
 * keep-alive loop, while Comm_Access_Contoroller runs commands one at a time and checks reply
 * checksums. Comm_Close_Contoroller undoes all of this and drops the semaphore, which
 * IS_Comm_Opened treats as "closed".
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DS60MUApp;
using Properties = DS60MUApp.Properties;

namespace DS60MUComm
{
    //====================================================================
    //　機能　通信処理
    //====================================================================
    public class Communication
    {
        /// <summary>
        /// Only AnalyzeData reads this value, and the only difference it makes there is that a 0xFF
        /// byte can start a telnet frame on Ethernet and never on serial.
        /// </summary>
        private enum CommunicationType
        {
            Serial = 1,
            Ethernet = 2
        }
        /// <summary>
        /// Serial port used for USB, RS-232C and RS-422. It is null whenever no serial link is
        /// open, and ReceiveLoop_Serial stops as soon as it sees null here.
        /// </summary>
        private static SerialPort SP_port = null;

        /// <summary>
        /// TCP socket for IPv4 and IPv6. Comm_Open_Ether creates and connects a socket only while
        /// this is null. Every failed connect and every close sets it back to null, so the next
        /// open starts from a fresh socket.
        /// </summary>
        private static Socket client = null;

        /// <summary>
        /// Created with a single slot after a successful open and disposed and nulled on close.
        /// Comm_Access_Contoroller waits on it so that only one send-and-receive exchange runs at a
        /// time. IS_Comm_Opened returns false whenever it is null, so it also acts as the "link is
        /// usable" flag.
        /// </summary>
        private static SemaphoreSlim semaphoreCom;

        public static ProgsBar ProgWin;

        /// <summary>
        /// Set at the start of every Comm_Access_Contoroller exchange and cleared in its finally
        /// block, so it is true only while an exchange is in progress.
        /// </summary>
        public static bool b_alive = false;

        /// <summary>
        /// Set at the end of every exchange. The keep-alive wait loop resets it to false during
        /// each of its sleep slices.
        /// </summary>
        public static bool b_alive_handshake = false;

        /// <summary>
        /// Gates the keep-alive loop. InitializeKeepAliveFlg and Com_KeepAlive set it, and
        /// StopKeepAlive clears it. Once it is false, the wait loop breaks and the monitor ends
        /// after its current slice.
        /// </summary>
        private static bool b_EnableKeepAlive = false;

        /// <summary>
        /// Set to SysPm.ap.Station422 only for RS-422 and to 0 on every other interface. When it is
        /// nonzero, its hex digit is written into outgoing commands: at index 2 of "::" frames and
        /// at index 6 of "PC" frames.
        /// </summary>
        public static int i_Com_StationNum = 0;

        /// <summary>
        /// Set when the device reports compatibility mode while the link is IPv4 or IPv6, which
        /// makes the open fail. Callers read it through Com_Get_EtherCompatiFlg after a failed
        /// open.
        /// </summary>
        private static bool bEtherCompati = false;

        /// <summary>
        /// Set when the device is in compatibility mode and the RS-232C or RS-422 link does not
        /// match the device's configured compatibility interface. Read through
        /// Com_Get_SerialCompatiNgFlg.
        /// </summary>
        private static bool bSerialCompatiNg = false;

        /// <summary>
        /// Becomes true once a port has opened and is cleared only when the whole open sequence
        /// succeeds. If a status query or an interface check fails, it stays true for
        /// Com_Get_StatusNgFlg to report.
        /// </summary>
        private static bool bStatusNg = false;

        /// <summary>
        /// Keep-alive period in milliseconds. The loop sleeps for it in ten equal slices, 100 ms
        /// each at the default, and Comm_Access_Contoroller_Error also waits in slices of a tenth
        /// of it.
        /// </summary>
        public static int i_keepAlive_delay = 1000;

        /// <summary>
        /// Com_KeepAlive clears this when it starts and checks it after every wait. When it is
        /// true, the loop resets the device and may reconnect.
        /// </summary>
        private static bool bRebootReqest = false;

        /// <summary>
        /// Decides whether the keep-alive loop shows a progress box and tries to reconnect after
        /// handling a reboot request.
        /// </summary>
        public static bool bRebootReconnect = true;

        public static int iCommCnt = 0;

        // ---------------------------------------------
        // 受信は DataReceived を使わず、専用スレッドで待つ
        // ---------------------------------------------
        private static Thread _rxThread;
        /// <summary>
        /// Written by the thread that starts or stops reception and read by the receive thread in
        /// its loop condition, hence volatile.
        /// </summary>
        private static volatile bool _rxRunning = false;

        // 行（CRで区切る）ごとのキュー：受信スレッドが積む / RecieveWait が取る
        public static readonly ConcurrentQueue<byte[]> _lineQueuePrefix = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// Frames that do not start with "::" land here. These are "PC" frames and the telnet bytes
        /// seen during the password exchange.
        /// </summary>
        public static readonly ConcurrentQueue<byte[]> _lineQueueNormal = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// AddQueue appends to this buffer and clears it in the same call, and both stop methods
        /// clear it as well. As a result it holds nothing between calls.
        /// </summary>
        private static List<byte> _accum = new List<byte>(4096); // 不完全行の蓄積

        /// <summary>
        /// Taken only by RecieveAll_NoWait and RecieveAll_NoWait30D while they copy and drain a
        /// queue. The receive thread never locks it, so it only orders those two readers against
        /// each other.
        /// </summary>
        private static readonly object _lock = new object();

        // PCコマンドの残り受信文字数
        private static int iPcDataRemain = 0;

        // ポーリング間隔（従来 10ms）
        public static int PollIntervalMs { get; set; } = 10;

        // 受信終了文字（デフォルトCR）
        public static byte termChar = 0x0D;
        /// <summary>
        /// States of AnalyzeData's framer. The receive loop keeps the current state in a local that
        /// it passes by ref, so a frame split across two reads continues in the next call.
        /// </summary>
        private enum DataFormatType
        {
            Unknown = 0,    // 先頭待ち
            PCCommand = 1,    // PCコマンドDataRead
            CRW = 2,    // CR or 'W'
            StartTelnet = 3,    // DS-60MUパスワード要求
            CommunicatingTelnet = 4,    // DS-60MUパスワード入力途中
        }
        /// <summary>
        /// True only while Comm_Open_Ether runs the telnet exchange. During that time AnalyzeData
        /// starts a telnet frame on a 0xFF byte. Once it is false again, AnalyzeData flushes any
        /// telnet state and goes back to normal framing.
        /// </summary>
        public static bool bInputPassword = false;
        /// <summary>
        /// AddQueue sets this from the latest "::" frame longer than 4 bytes: true when byte 4 is
        /// '$' and false otherwise. Keep-alive copies it before each check and, if the check fails
        /// while it was true, waits for one more "PC" reply.
        /// </summary>
        private static bool b_30Dcommand = false;
        /// <summary>
        /// Keep-alive sets this before each check. While it is true, Comm_Access_Contoroller_Error
        /// returns at once, so the check's own failure does not start an error wait. It is cleared
        /// only after the extra wait that follows a '$' frame.
        /// </summary>
        private static bool bKeepAliveRecive = false;


        /// <summary>
        /// Instance view of the static queue count, so every instance reports the same shared
        /// queue.
        /// </summary>
        public int PendingLineCountNormal => _lineQueueNormal.Count;
        public int PendingLineCount30D => _lineQueuePrefix.Count;

        /// <summary>
        /// Stops any Ethernet receive thread first, which also clears _rxRunning and _accum. It
        /// then requires an open port and starts a background thread that runs ReceiveLoop_Serial
        /// until the flag is cleared or the port is nulled.
        /// </summary>
        private static void StartReceiveThread_Serial()
        {
            StopReceiveThread_Ether();
            if (SP_port is null) throw new InvalidOperationException("ソケット未接続です。");
            if (_rxRunning) return;

            _rxRunning = true;
            _rxThread = new Thread(ReceiveLoop_Serial)
            {
                IsBackground = true,
                Name = "SerialClient-Recv"
            };
            _rxThread.Start();
        }
        /// <summary>
        /// Clearing the flag lets the loop exit at its next check. Join waits up to 3 s, any
        /// exception from it is ignored so that closing can go on, and the reference is dropped
        /// even if the thread is still running.
        /// </summary>
        public static void StopReceiveThread_Serial()
        {
            _rxRunning = false;
            try { _rxThread?.Join(3000); } catch { }
            _rxThread = null;
            _accum.Clear();
        }

        // -------------------
        // 受信スレッド開始/停止
        // -------------------
        private static void StartReceiveThread_Ether()
        {
            // Same pattern as the serial start: any serial receive thread is stopped first and a
            // connected socket is required. The new thread runs ReceiveLoop_Ether at above-normal
            // priority so that replies are framed promptly.
            StopReceiveThread_Serial();
            if (client is null) throw new InvalidOperationException("ソケット未接続です。");
            if (_rxRunning) return;

            _rxRunning = true;
            _rxThread = new Thread(ReceiveLoop_Ether)
            {
                IsBackground = true,
                Name = "SocketClient-Recv",
                Priority= ThreadPriority.AboveNormal
            };
            _rxThread.Start();
        }
        /// <summary>
        /// The Ethernet loop may be blocked in Socket.Receive for up to the socket's ReceiveTimeout
        /// before it sees the cleared flag, so the 3 s join can end before the thread does.
        /// </summary>
        public static void StopReceiveThread_Ether()
        {
            _rxRunning = false;
            try { _rxThread?.Join(3000); } catch { }
            _rxThread = null;
            _accum.Clear();
        }

        //-------------------
        //  キュー格納
        //-------------------
        public static void AddQueue(byte[] queuedata, int size)
        {
            // AddQueue copies the first size bytes of queuedata into a new array and queues it
            // whole. A size of zero or less queues nothing, which makes the calls that flush an
            // empty telnet buffer harmless.
            if (size <= 0)
            {
                return;
            }
            for (int i = 0; i < size; i++)
            {
                _accum.Add(queuedata[i]);
            }
            // 1行分をコマンド種別ごとに振り分け
            var data = _accum.ToArray();
            bool bPrefix = false;
            // A one-byte array cannot match "::", so it always goes to the normal queue.
            if (data.Length >= 2)
            {
                if (System.Text.Encoding.UTF8.GetString(data, 0, 2) == "::")
                {
                    bPrefix = true;
                }
            }
            if (bPrefix)
            {
                // Frames of 4 bytes or fewer leave b_30Dcommand at its previous value. For
                // example, "::01$..." sets it to true because byte 4 is '$' (36).
                if (data.Length > 4)
                {
                    //"$"を検知したか
                    if (data[4] == 36)
                    {
                        b_30Dcommand = true;
                    }
                    else
                    {
                        b_30Dcommand = false;
                    }
                }
                // The array queued here comes from ToArray, so later changes to queuedata or
                // _accum cannot alter it.
                _lineQueuePrefix.Enqueue(data);
            }
            else
            {
                _lineQueueNormal.Enqueue(data);
            }
            // Clearing here makes each call produce exactly one frame.
            _accum.Clear();
        }
        /// <summary>
        /// Mode 1 asks about the "::" queue, and any other value asks about the normal queue.
        /// </summary>
        public static bool IsQueueData(int mode = 1)
        {
            if (mode == 1)
            {
                return _lineQueuePrefix.Count > 0;
            }
            else
            {
                return _lineQueueNormal.Count > 0;
            }
        }
        /// <summary>
        /// ClearQueue drains both queues, ClearQueue30D only the "::" queue, and ClearQueuePC only
        /// the normal queue. Comm_Access_Contoroller calls ClearQueuePC before each "PC" command so
        /// that a stale line cannot be taken as its reply.
        /// </summary>
        public static void ClearQueue()
        {
            while (_lineQueuePrefix.TryDequeue(out _)) { }
            while (_lineQueueNormal.TryDequeue(out _)) { }
        }
        public static void ClearQueue30D()
        {
            while (_lineQueuePrefix.TryDequeue(out _)) { }
        }
        private static void ClearQueuePC()
        {
            while (_lineQueueNormal.TryDequeue(out _)) { }
        }
        //------------------
        // 行データ解析
        //------------------
        private static void AnalyzeData(CommunicationType communicationType, byte[] buf, int size, ref byte[] queuedata, ref int queuepos, ref DataFormatType dataFormat)
        {
            //queuepos=0  未確認
            //queuepos >0  確認済の文字数
            if(dataFormat == DataFormatType.StartTelnet || dataFormat == DataFormatType.CommunicatingTelnet)
            {
                //パスワード入力が終わっていたら残りをキューへ
                if (!bInputPassword)
                {
                    // A telnet frame left open by the previous call is closed here once the
                    // password exchange has finished. Whatever is held is queued, and the framer
                    // goes back to Unknown before it reads new bytes.
                    AddQueue(queuedata, queuepos);
                    queuepos = 0;
                    dataFormat = DataFormatType.Unknown;
                }
            }
            // Each byte advances the state machine. In Unknown, 'P' starts a "PC" frame, ':'
            // starts a "::" frame, and 0xFF during an Ethernet password exchange starts a telnet
            // frame, while any other byte is dropped. Bytes are stored at queuedata[queuepos], and
            // a finished frame goes to AddQueue with queuepos reset to 0.
            for (int i = 0; i < size; i++)
            {
                byte c = buf[i];
                switch (dataFormat)
                {
                    case DataFormatType.Unknown:
                        // Every finished or abandoned frame resets queuepos to 0. If it is nonzero
                        // here, the counter is reset and the current byte is dropped without being
                        // checked as a start byte.
                        if (queuepos == 0)
                        {
                            //PCCommandを検知
                            if (c == 'P')
                            {
                                dataFormat = DataFormatType.PCCommand;
                                queuedata[0] = c;
                                queuepos++;
                            }
                            //CRWを検知
                            if (c == ':')
                            {
                                dataFormat = DataFormatType.CRW;
                                queuedata[0] = c;
                                queuepos++;
                            }
                            //パスワード入力要求検知
                            if ((c == 0xff) && bInputPassword)
                            {
                                if(communicationType == CommunicationType.Ethernet)
                                {
                                    dataFormat = DataFormatType.StartTelnet;
                                    queuedata[0] = c;
                                    queuepos++;
                                }
                            }
                        }
                        else
                        {
                            queuepos = 0;
                        }
                        break;
                    case DataFormatType.PCCommand:
                        // Branches on how many bytes of the "PC" frame are already stored.
                        switch (queuepos)
                        {
                            case 0:
                                //ありえないケース
                                dataFormat = DataFormatType.Unknown;
                                break;
                            case 1:
                                // The second byte must be 'C'. Otherwise the frame is abandoned
                                // and this byte is not rechecked as a new start, so in "PP" the
                                // second 'P' is lost.
                                if (c == 'C')
                                {
                                    queuedata[queuepos] = c;
                                    queuepos++;
                                }
                                else
                                {
                                    queuepos = 0;
                                    dataFormat = DataFormatType.Unknown;
                                }
                                break;
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                                queuedata[queuepos] = c;
                                queuepos++;
                                // After six bytes the four hex digits at offsets 2 to 5 give the
                                // frame length, minus 3 for the bytes still to come. For example,
                                // "PC000F" means 15 - 3 = 12 more bytes, 18 in all. A non-hex
                                // digit makes Convert throw, and the receive loop's catch then
                                // ends the thread.
                                if (queuepos == 6)
                                {
                                    //データ長取得
                                    iPcDataRemain = Convert.ToUInt16(Encoding.ASCII.GetString(queuedata, 2, 4), 16) - 3;
                                    // When the declared length does not fit, the buffer grows.
                                    // Because queuedata is passed by ref, the larger array stays
                                    // in use for later frames.
                                    if (iPcDataRemain > 0 && queuepos + iPcDataRemain > queuedata.Length)
                                    {
                                        Array.Resize(ref queuedata, queuepos + iPcDataRemain);
                                    }
                                }
                                break;
                            default:
                                // Bytes are counted down, and the frame is queued, CR included, as
                                // soon as the count reaches zero.
                                if (iPcDataRemain > 0)
                                {
                                    queuedata[queuepos] = c;
                                    queuepos++;
                                    iPcDataRemain--;
                                    if (iPcDataRemain == 0)
                                    {
                                        AddQueue(queuedata, queuepos);
                                        queuepos = 0;
                                        dataFormat = DataFormatType.Unknown;
                                    }
                                }
                                break;
                        }
                        break;
                    case DataFormatType.CRW:
                        switch (queuepos)
                        {
                            case 0:
                                //ありえないケース
                                dataFormat = DataFormatType.Unknown;
                                break;
                            case 1:
                                // The second byte must be ':' as well, and a mismatch drops the
                                // frame and this byte.
                                if (c == ':')
                                {
                                    queuedata[queuepos] = c;
                                    queuepos++;
                                }
                                else
                                {
                                    queuepos = 0;
                                    dataFormat = DataFormatType.Unknown;
                                }
                                break;
                            default:
                                // A "::" frame that fills the whole buffer without a CR is
                                // discarded, and the byte that would have overflowed is dropped
                                // with it.
                                if (queuepos >= queuedata.Length)
                                {
                                    queuepos = 0;
                                    dataFormat = DataFormatType.Unknown;
                                    break;
                                }
                                queuedata[queuepos] = c;
                                queuepos++;
                                //終端文字検知
                                if (c == '\r')
                                {
                                    AddQueue(queuedata, queuepos);
                                    queuepos = 0;
                                    dataFormat = DataFormatType.Unknown;
                                }
                                break;
                        }
                        break;
                    case DataFormatType.StartTelnet:
                        if (queuepos == 0)
                        {
                            dataFormat = DataFormatType.Unknown;
                        }
                        else
                        {
                            // Telnet text has no fixed end. When the buffer fills, what is held is
                            // queued and collection starts again at position 0.
                            if (queuepos >= queuedata.Length)
                            {
                                AddQueue(queuedata, queuepos);
                                queuepos = 0;
                            }
                            queuedata[queuepos] = c;
                            queuepos++;
                        }
                        break;
                    // Every byte is kept as telnet text until bInputPassword goes false, and the
                    // next call to AnalyzeData then flushes the state.
                    case DataFormatType.CommunicatingTelnet:
                        if (queuepos >= queuedata.Length)
                        {
                            AddQueue(queuedata, queuepos);
                            queuepos = 0;
                        }
                        queuedata[queuepos] = c;
                        queuepos++;
                        break;
                    default:
                        queuepos = 0;
                        dataFormat = DataFormatType.Unknown;
                        break;
                }
            }
            // Telnet bytes are queued at the end of every read instead of waiting for a
            // terminator, so a password prompt reaches RecieveWait at once. The state becomes
            // CommunicatingTelnet, which makes the next read keep appending. The first chunk
            // starts with 0xFF, so it goes to the normal queue.
            if (dataFormat == DataFormatType.StartTelnet || dataFormat == DataFormatType.CommunicatingTelnet)
            {
                AddQueue(queuedata, queuepos);
                queuepos = 0;
                dataFormat = DataFormatType.CommunicatingTelnet;
            }

        }
        // -------------------------
        // 受信ループ
        // -------------------------
        private static void ReceiveLoop_Serial()
        {
            // 受信バッファ
            var rxTmp = new byte[SP_port.ReadBufferSize];
            //受信キュー
            int iQueuePos = 0;
            // The framer's state lives in these locals, so a partial frame carries over from one
            // read to the next and starts empty each time the thread is started.
            DataFormatType dataFormat = DataFormatType.Unknown;
            // Initial frame buffer of 4096 bytes. AnalyzeData may swap it for a larger one when a
            // "PC" header declares a longer frame.
            byte[] iQueue = new byte[4096];
            // 前のクライアントの残りを捨てる（接続直後に変な応答返さない）
            ClearQueue();
            // The first empty poll sleeps 1 ms and each later empty poll sleeps 0 ms, which only
            // yields, until data arrives and restores the 1 ms.
            int i_idle_ms = 1;

            // The loop ends when _rxRunning is cleared or SP_port is set to null.
            while (_rxRunning && SP_port != null)
            {
                try
                {
                    int byteRecv = 0;
                    // Reception polls BytesToRead and then reads exactly that many bytes, so Read
                    // does not wait on ReadTimeout here.
                    int avail = SP_port.BytesToRead;

                    if (avail == 0)
                    {
                        Thread.Sleep(i_idle_ms);   // アイドル間隔
                        if (i_idle_ms == 1)
                        {
                            i_idle_ms = 0;
                        }
                        else
                        {
                            i_idle_ms = 0;
                        }
                        continue;
                    }
                    else
                    {
                        i_idle_ms = 1;
                    }
                    byteRecv = SP_port.Read(rxTmp, 0, avail);

                    //行抽出、コマンド分類
                    AnalyzeData(CommunicationType.Serial, rxTmp, byteRecv, ref iQueue, ref iQueuePos, ref dataFormat);

                }
                catch (Exception)
                {// 致命的なエラーはループ終端
                    // Any exception, such as the port closing underneath the thread, ends the
                    // loop, and nothing more is queued until a start method creates a new thread.
                    break;
                }
            }
        }
        /// <summary>
        /// Reception blocks in Socket.Receive for up to the socket's ReceiveTimeout, which
        /// Comm_Open_Ether sets to ComTimeOut. A timeout lands in the filtered catch, and the loop
        /// then checks its flag again.
        /// </summary>
        private static void ReceiveLoop_Ether()
        {
            // 受信バッファ
            var rxTmp = new byte[4096];
            //受信キュー
            int iQueuePos = 0;
            DataFormatType dataFormat = DataFormatType.Unknown;
            byte[] iQueue = new byte[4096];
            // 前のクライアントの残りを捨てる（接続直後に変な応答返さない）
            ClearQueue();

            while (_rxRunning && client != null)
            {
                try
                {
                    // 受信はここでだけ Blocking。タイムアウトで抜けて flag を見る。
                    int byteRecv = client.Receive(rxTmp);
                    if (byteRecv < 0)
                    {
                        Thread.Sleep(50);
                        continue;
                    }
                    //切断されずByteRecv=0の場合がある
                    if (byteRecv == 0)
                    {
                        // A zero-byte result is polled again every 50 ms instead of ending the
                        // loop, so only the flag or a null client stops it.
                        Thread.Sleep(50);
                        continue;
                    }

                    //行抽出、コマンド分類
                    AnalyzeData(CommunicationType.Ethernet, rxTmp, byteRecv, ref iQueue, ref iQueuePos, ref dataFormat);
                    // When a chunk does not end in CR, the thread waits 1 ms before reading again
                    // so that the rest of the line can arrive.
                    if (rxTmp[byteRecv - 1] != 13)
                    {
                        Thread.Sleep(1);
                    }

                }
                catch (SocketException seEx) when (seEx.SocketErrorCode == SocketError.TimedOut)
                {
                    // タイムアウトは正常動作。何もしない
                }
                catch (Exception)
                {// 致命的なエラーはループ終端
                    break;
                }
            }
        }
        /// <summary>
        /// 受信バッファで受信しているデータをすべて取得し、受信バッファをクリアします。
        /// </summary>
        /// <returns>データが受信できていた場合はbyte配列にして返却。受信できていなかった場合は配列長0のbyte配列を返却。</returns>
        public static byte[] RecieveAll_NoWait()
        {
            // Returns every queued normal line joined in queue order. ClearQueue then drains both
            // queues, so any "::" lines still waiting are thrown away as well.
            byte[] receive;
            lock (_lock)
            {
                receive = _lineQueueNormal.SelectMany(b => b).ToArray();
                ClearQueue();
            }
            return receive;
        }
        /// <summary>
        /// Same as RecieveAll_NoWait, but it reads and clears only the "::" queue.
        /// </summary>
        public static byte[] RecieveAll_NoWait30D()
        {
            byte[] receive;
            lock (_lock)
            {
                receive = _lineQueuePrefix.SelectMany(b => b).ToArray();
                ClearQueue30D();
            }
            return receive;
        }
        /// <summary>
        /// Yields for 1 ms only when 600 ms have passed since the last yield, and otherwise returns
        /// without awaiting. RecieveWait's loop therefore polls continuously and gives up the
        /// thread roughly every 600 ms. The timestamps are static and shared by all waiters.
        /// </summary>
        private static async Task SleepIfIntervalElapsedAsync()
        {
            currentTime = DateTime.Now;

            if ((currentTime - lastCheckedTime).TotalMilliseconds >= 600)
            {
                await Task.Delay(1);
                lastCheckedTime = DateTime.Now;
            }
        }
        /// <summary>
        /// データ受信（指定時間まで待つ）
        /// </summary>
        /// <param name="timeoutMs">タイムアウト値（ms）（既定値 10000 （10秒））</param>
        /// <returns>データが受信できていた場合はbyte配列にして返却。受信できていなかった場合は0x00のみの配列長1のbyte配列を返却。</returns>
        public static async Task<byte[]> RecieveWait(int timeoutMs = 10000, int mode = 0)
        {
            // The deadline is measured in stopwatch milliseconds from the start of the call.
            var sw = Stopwatch.StartNew();
            var deadline = sw.ElapsedMilliseconds + timeoutMs;
            // Mode 1 reads the "::" queue, and every other value is normalised to 0, which reads
            // the normal queue.
            if (mode != 1)
            {
                mode = 0;
            }
            bool hasLines;
            byte[] result = null;
            // At most one frame is taken. Because this is a do-while, the queue is always checked
            // once, so while the link is not yet counted as open (no semaphore) the wait ends
            // after a single attempt.
            do
            {
                result = null;
                hasLines = false;
                await SleepIfIntervalElapsedAsync();
                
                var queue = mode == 1 ? _lineQueuePrefix : _lineQueueNormal;
                
                // 行キューから1行取得
                if (queue.TryDequeue(out result))
                {
                    // 1行分のデータがそろった
                    hasLines = true;
                }
            } while (!hasLines && sw.ElapsedMilliseconds < deadline && IS_Comm_Opened());

            if (result == null)
            {
                // タイムアウトで0x00のみの配列長1のbyte配列が返却される。
                // 配列長で正常に受信できたかどうかをチェックしてもらう。
                return new byte[1];
            }
            else
            {
                // データが受信できたらそのbyte配列を返却。
                return result;
            }
        }
        /// <summary>
        /// Waits on the "::" queue.
        /// </summary>
        public static async Task<byte[]> RecieveWait30D(int timeoutMs = 10000)
        {
            return await RecieveWait(timeoutMs, 1);
        }
        /// <summary>
        /// Waits on the "::" queue through RecieveWait30D and decodes the frame as Shift_JIS. A
        /// timeout yields a one-character string holding U+0000.
        /// </summary>
        public static async Task<string> RecieveLineWait(int timeoutMs = 1500)
        {
            byte[] receive = await RecieveWait30D(timeoutMs);
            return Encoding.GetEncoding("shift_jis").GetString(receive);
        }
        /// <summary>
        /// Behaves exactly like RecieveLineWait.
        /// </summary>
        public static async Task<string> RecieveLineWait30D(int timeoutMs = 1500)
        {
            byte[] receive = await RecieveWait30D(timeoutMs);
            return Encoding.GetEncoding("shift_jis").GetString(receive);
        }

        /// <summary>
        /// The open sequence first resets the failure flags and opens the port for NowIF. It then
        /// creates the semaphore, queries status and rejects interfaces that compatibility mode
        /// forbids. Next it queries the device's interface, copies the device parameters and starts
        /// keep-alive. On failure with SysPm.bDmyEnable set, it still reports success. The result
        /// is also stored in SysPm.bConnected.
        /// </summary>
        public static async Task<bool> Comm_Open_Contoroller()
        {
            bool b_res = false;
            string str_ComIF = "";
            bPasswordCanceled = false;
            bEtherCompati = false;
            bSerialCompatiNg = false;
            bStatusNg = false;


            // Only RS-422 uses a station number, and every other interface clears it to 0 so that
            // no digit is stamped into commands.
            switch (SysPm.NowIF)
            {
                case EmConnect.USB:
                    b_res = Comm_Open_Serial();
                    i_Com_StationNum = 0;
                    str_ComIF="USB";
                    break;
                case EmConnect.RS232C:
                    b_res = Comm_Open_Serial();
                    i_Com_StationNum = 0;
                    str_ComIF = "RS232C";
                    break;
                case EmConnect.RS422:
                    b_res = Comm_Open_Serial();
                    i_Com_StationNum = SysPm.ap.Station422;
                    str_ComIF = "RS422";
                    break;
                case EmConnect.IPv4:
                    b_res = await Comm_Open_Ether();
                    i_Com_StationNum = 0;
                    str_ComIF = "IPv4";
                    break;
                case EmConnect.IPv6:
                    b_res = await Comm_Open_Ether();
                    i_Com_StationNum = 0;
                    str_ComIF = "IPv6";
                    break;
            }

            if (b_res)
            {
                // The rest of the sequence runs only after the port opened, and bStatusNg stays
                // true until every step has passed.
                SysPm.SetDeviceRebooting(false);

                MainWindow.bClosing = false;
                InitializeKeepAliveFlg();
                bStatusNg = true;
                // The semaphore must exist before the status query, because
                // Comm_Access_Contoroller returns at once unless IS_Comm_Opened is true, and
                // IS_Comm_Opened requires the semaphore.
                semaphoreCom = new SemaphoreSlim(1, 1);
                SysPm.log.WriteLine(string.Format("E,Comm {0} Open success.", str_ComIF));
                if (!await SysPm.Comm_S_Status_STAT())
                {
                    b_res = false;
                    Comm_Close_Contoroller();
                }
                else
                {
                    // In compatibility mode, IPv4 and IPv6 are always refused, and each refusal
                    // disconnects, closes and sets the flag that callers read afterwards.
                    if(SysPm.rap.wOpeMode == EmOpeMode.CompatibilityMode)
                    {
                        if (SysPm.NowIF == EmConnect.IPv4 || SysPm.NowIF == EmConnect.IPv6)
                        {
                            b_res = false;
                            //2025/11/25 StatusNGを追加。
                            await SysPm.Comm_Disconnect();
                            Comm_Close_Contoroller();
                            SysPm.log.WriteLine(string.Format("E,Comm {0} cannot use on CompatibilityMode.", str_ComIF));
                            bEtherCompati = true;
                        }
                        // A serial link is refused when RS-232C is in use but the device's
                        // compatibility interface is not RS-232C, or when RS-422 is in use but it
                        // is not RS-422. USB is never refused here.
                        if ((SysPm.rap.wCMPTIF != EmCMPTIF.RS232C) && (SysPm.NowIF == EmConnect.RS232C) || 
                        ((SysPm.rap.wCMPTIF != EmCMPTIF.RS422) && (SysPm.NowIF == EmConnect.RS422)))
                        {
                            b_res = false;
                            //2025/11/25 StatusNGを追加。
                            await SysPm.Comm_Disconnect();
                            Comm_Close_Contoroller();
                            SysPm.log.WriteLine(string.Format("E,Comm {0} cannot use on CompatibilityMode.", str_ComIF));
                            bSerialCompatiNg = true;
                        }
                    }
                    if (b_res)
                    {
                        // rap.rNowIF is first set to the interface in use. If the dynamic status
                        // query leaves a different value there, the open is refused as a mismatch.
                        SysPm.rap.rNowIF = SysPm.NowIF;
                        bool bOpen6 = await SysPm.Comm_S_Status_DYNA();
                        if (bOpen6)
                        {
                            if (SysPm.NowIF != SysPm.rap.rNowIF)
                            {
                                bOpen6 = false;
                                b_res = false;
                                //2025/11/25 StatusNGを追加ずみ。
                                await SysPm.Comm_Disconnect();
                                Comm_Close_Contoroller();
                                SysPm.log.WriteLine(string.Format("E,Comm {0} <--> {1} Not same", str_ComIF, SysPm.rap.rNowIF.ToString()));
                            }
                        }
                        if (bOpen6)
                        {
                            //キーの読み込み反映
                            if (SysPm.bMainMenu || !SysPm.bWriteToDeviceInit)
                            {
                                // On the main menu, or when writing to the device has not started,
                                // the device's parameters replace both the working copy (ap) and
                                // the backup copy (bkap).
                                SysPm.PmDeepCopy(SysPm.rap, ref SysPm.ap);
                                SysPm.PmDeepCopy(SysPm.rap, ref SysPm.bkap);
                            }
                        }
                        if (b_res)
                        {
                            // Not awaited, so the monitor runs alongside the caller. If a monitor
                            // is already counted, the call only re-enables it.
                            Com_KeepAlive();
                        }
                    }
                }
            }
            if (!b_res)
            {
                SysPm.log.WriteLine(string.Format("E,Comm {0} Open false.", str_ComIF));
                // With dummy mode enabled, a failed open is still reported as success.
                if (SysPm.bDmyEnable)
                {
                    b_res = true;
                    SysPm.log.WriteLine(string.Format("E,Comm {0} Open dummy OK.", str_ComIF));
                }
            }
            else
            {
                bStatusNg = false;
            }

            // Every path ends by setting the shared connected flag to the returned result.
            SysPm.bConnected = b_res;

            return b_res;
        }
        /// <summary>
        /// Builds the port from the settings for NowIF, with USB fixed at 115200 baud, 8 data bits,
        /// no parity, one stop bit and no handshake, and RS-422 always without handshake. An empty
        /// port name returns false before anything is opened. The receive thread starts only after
        /// Open succeeds.
        /// </summary>
        private static bool Comm_Open_Serial()
        {
            if (SysPm.NowIF == EmConnect.RS232C)
            {
                if(SysPm.ap.sComNo232c == "")
                {
                    SysPm.log.WriteLine(string.Format("D,RS232C COM port does not exist")); 
                    return false;
                }
                SysPm.log.WriteLine(string.Format("E,RS232C " + (SysPm.ap.sComNo232c)));
                // All serial links use Shift_JIS, CR as NewLine and ComTimeOut for both read and
                // write timeouts.
                SP_port = new SerialPort()
                {
                    PortName = SysPm.ap.sComNo232c,
                    BaudRate = (int)SysPm.ap.BaudRate232c,
                    DataBits = (int)SysPm.ap.DataBits232c,
                    Parity = SysPm.ap.Parity232c,
                    StopBits = SysPm.ap.StopBits232c,
                    Handshake = SysPm.ap.handshake232c,
                    Encoding = Encoding.GetEncoding("shift_jis"),
                    WriteTimeout = SysPm.ap.ComTimeOut,
                    ReadTimeout = SysPm.ap.ComTimeOut,
                    NewLine = "\r"
                };
            }
            else if (SysPm.NowIF == EmConnect.RS422)
            {
                if (SysPm.ap.sComNo422 == "")
                {
                    SysPm.log.WriteLine(string.Format("D,RS422 COM port does not exist"));
                    return false;
                }

                SysPm.log.WriteLine(string.Format("E,RS422 " + (SysPm.ap.sComNo422)));
                SP_port = new SerialPort()
                {
                    PortName = SysPm.ap.sComNo422,
                    BaudRate = (int)SysPm.ap.BaudRate422,
                    DataBits = (int)SysPm.ap.DataBits422,
                    Parity = SysPm.ap.Parity422,
                    StopBits = SysPm.ap.StopBits422,
                    Handshake = Handshake.None,
                    Encoding = Encoding.GetEncoding("shift_jis"),
                    WriteTimeout = SysPm.ap.ComTimeOut,
                    ReadTimeout = SysPm.ap.ComTimeOut,
                    NewLine = "\r"
                };
            }
            else
            {
                if (SysPm.ap.sComNoUSB == "")
                {
                    SysPm.log.WriteLine(string.Format("D,USB COM port does not exist"));
                    return false;
                }
                SysPm.log.WriteLine(string.Format("E,USB " + (SysPm.ap.sComNoUSB)));
                SP_port = new SerialPort()
                {
                    PortName = SysPm.ap.sComNoUSB,
                    BaudRate = 115200,
                    DataBits = 8,
                    Parity = Parity.None,
                    StopBits = StopBits.One,
                    Handshake = Handshake.None,
                    Encoding = Encoding.GetEncoding("shift_jis"),
                    WriteTimeout = SysPm.ap.ComTimeOut,
                    ReadTimeout = SysPm.ap.ComTimeOut,
                    NewLine = "\r"
                };
            }

            if (!SP_port.IsOpen)
            {
                try
                {
                    // If Open throws, the port is closed if needed, disposed and nulled, and false
                    // is returned with SysPm.bOpened cleared.
                    SP_port.Open();
                }
                catch
                {
                    if (SP_port.IsOpen)
                    {
                        SP_port.Close();
                    }
                    SP_port.Dispose();
                    SP_port = null;
                    SysPm.bOpened = false;
                    return false;
                }
                StartReceiveThread_Serial();
            }
            SysPm.bOpened = true;

            return true;
        }
        /// <summary>
        /// Reads the address and port for IPv4 or IPv6, connects a new socket with a 10 s limit and
        /// then runs the telnet password exchange. If a socket already exists, connecting is
        /// skipped and true is returned. Any failure closes the link and returns false.
        /// </summary>
        private static async Task<bool> Comm_Open_Ether()
        {
            string sEtherIF = "";

            if (SysPm.NowIF == EmConnect.IPv4)
            {
                sEtherIF = SysPm.ap.IPv4Address;
            }
            else
            {
                sEtherIF = SysPm.ap.IPv6Address;
            }

            try
            {
                int etherPort;
                if (SysPm.NowIF == EmConnect.IPv4)
                {
                    etherPort = (int)SysPm.ap.IPv4Port;
                }
                else
                {
                    etherPort = (int)SysPm.ap.IPv6Port;
                }

                if (client == null)
                {
                    if (SysPm.NowIF == EmConnect.IPv4)
                    {
                        client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, false);
                    }
                    else
                    {
                        client = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
                    }
                    if(client != null)
                    {
                        client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, SysPm.ap.ComTimeOut);
                        client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, SysPm.ap.ComTimeOut);
                    }
                    SysPm.log.WriteLine(string.Format("E,Etehrnet {0} port={1}", sEtherIF, etherPort));

                    // Disables Nagle's algorithm so that short commands go out at once instead of
                    // being held for coalescing.
                    client.NoDelay = true;
                    client.SendTimeout = SysPm.ap.ComTimeOut;
                    // The receive timeout also sets how long ReceiveLoop_Ether blocks before it
                    // checks its stop flag again.
                    client.ReceiveTimeout = SysPm.ap.ComTimeOut;
                    {
                        bool bConnectOK = false;
                        try
                        {
                            // IPAddress.Parse throws on text that is not an address, and the
                            // general catch below logs the error and treats it as a failed
                            // connect.
                            var connectTask = client.ConnectAsync(IPAddress.Parse(sEtherIF), etherPort);
                            // Whichever of the connect task and a 10 s delay finishes first wins.
                            // A connect still pending after 10 s counts as failure, and the socket
                            // is closed below.
                            if (await Task.WhenAny(connectTask, Task.Delay(10000)) == connectTask)
                            {
                                bConnectOK = true;
                            }
                            else
                            {
                                SysPm.log.WriteLine(string.Format("D,Etehrnet connect error"));
                            }
                        }
                        catch (SocketException ex)
                        {
                            SysPm.log.WriteLine(string.Format("D,Etehrnet connect error(socket):" + ex.NativeErrorCode));
                        }
                        catch(Exception ex)
                        {
                            SysPm.log.WriteLine(string.Format("D,Etehrnet connect error:" + ex.HResult));
                        }
                        // A failed connect closes and nulls the socket so that the next attempt
                        // builds a fresh one.
                        if (!bConnectOK)
                        {
                            client.Close();
                            client = null;
                            return false;
                        }
                        else
                        {
                            //受信スレッド開始
                            bInputPassword = true;
                            // bInputPassword is set before the thread starts so that the device's
                            // first telnet bytes (0xFF) are framed as telnet text and queued.
                            StartReceiveThread_Ether();
                            //Telnet自動処理
                            bool bRes = await Comm_ConfirmWithTelnet(client);
                            // Clearing the flag makes the next AnalyzeData call flush any telnet
                            // state and return to "::" and "PC" framing.
                            bInputPassword = false;
                            if (!bRes)
                            {
                                Comm_Close_Contoroller();
                                return false;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any other exception clears the password flag, closes the link and drops the
                // socket.
                bInputPassword = false;
                Comm_Close_Contoroller();
                client = null;
                return false;
            }
            SysPm.bOpened = true;

            return true;
        }
        /// <summary>
        /// Collects whatever the device sends first. Fewer than 5 bytes means no password is
        /// needed. Otherwise it makes up to three login attempts, each using the cached password or
        /// one entered in a dialog. A reply containing "Access granted" caches the password and
        /// returns true, and cancelling the dialog sends EOT and returns false.
        /// </summary>
        static async Task<bool> Comm_ConfirmWithTelnet(Socket client)
        {
            // Gives the device 100 ms to send its greeting before the first read.
            await Task.Delay(100);
            int pass_ret = 0;
            byte[] passRecievedata = new byte[] { };
            int iRetryClear = 0;
            while(iRetryClear < 2)
            {
                // Telnet chunks land in the normal queue, so the first one is awaited and any
                // others already queued are appended. A timed-out wait still contributes its one
                // zero byte.
                passRecievedata = await RecieveWait();
                passRecievedata = passRecievedata.Concat(RecieveAll_NoWait()).ToArray();
                pass_ret = passRecievedata.Length;
                Encoding.GetEncoding("shift_jis").GetString(passRecievedata);
                if (pass_ret > 0)
                {
                    break;
                }
                string s = "\r";
                var b = Encoding.GetEncoding("shift_jis").GetBytes(s);
                await Task.Delay(20);
                client.Send(b);
                await Task.Delay(200);
                iRetryClear++;
            }
            // For example, a timeout alone yields 1 byte (the zero marker), which counts as "no
            // password requested" and clears the cache.
            if (pass_ret < 5)
            {
                // パスワード要求なし
                passwordBuff = "";
                return true;
            }
            int i_retryPass = 0;
            while (i_retryPass < 3)
            {
                bool bOpenParamSop = false;
                // The cached password from the last success is reused, so reconnects from
                // keep-alive or a reboot do not ask again.
                string password = passwordBuff;

                if (passwordBuff.Length == 0)
                {
                    // パスワード入力が必要。
                    try
                    {
                        // The dialog is owned by the main window. If showing it throws,
                        // bOpenParamSop stays false and the attempt is handled like a cancel.
                        var passInputWindow = new WindowsPasswordInput();
                        passInputWindow.Owner = SysPm.mainWin;
                        bool? result = passInputWindow.ShowDialog();
                        if (result == true)
                        {
                            bOpenParamSop = true;
                            password = passInputWindow.pwBox1.Password;
                        }
                    }
                    catch
                    {

                    }
                }
                else
                {
                    bOpenParamSop = true;
                }
                if (bOpenParamSop)
                {

                    {
                        // A lone CR is sent, with half-second pauses before and after, ahead of
                        // the password.
                        string s = "\r";
                        var b = Encoding.GetEncoding("shift_jis").GetBytes(s);
                        await Task.Delay(500);
                        client.Send(b);
                        await Task.Delay(500);
                    }

                    //パスワード送信
                    password = password + "\r";
                    // The password is sent as Shift_JIS bytes with CR appended.
                    byte[] Byte_data = Encoding.GetEncoding("shift_jis").GetBytes(password);
                    string repstr = "";

                    // Up to three sends of the same password. A reply shorter than 10 bytes, such
                    // as the one-byte timeout marker, waits 500 ms and tries again, and a longer
                    // reply without "Access granted" also leads to the next send.
                    for (int iRetry = 0; iRetry < 3; iRetry++)
                    {
                        // Send2 holds back the final CR for 100 ms before sending it.
                        Send2(client, Byte_data);

                        await Task.Delay(500);
                        byte[] rep = await RecieveWait(1000);
                        await Task.Delay(300);
                        rep = rep.Concat(RecieveAll_NoWait()).ToArray();
                        int bytResponse = rep.Length;
                        if (bytResponse < 10)
                        {
                            await Task.Delay(500);
                            continue;
                        }
                        else
                        {
                            repstr = Encoding.GetEncoding("shift_jis").GetString(rep);

                            if (repstr.Contains("Access granted"))
                            {
                                break;
                            }
                        }
                    }
                    // Success caches the password. Because CR was appended above, the check always
                    // removes it again, so the cache holds the bare text.
                    if (repstr.Contains("Access granted"))
                    {
                        if (password[password.Length - 1] == '\r')
                        {
                            passwordBuff = password.Substring(0,password.Length - 1);
                        }
                        else
                        {
                            passwordBuff = password;
                        }
                        return true;
                    }
                    else
                    {
                        // A rejected password clears the cache so that the next attempt opens the
                        // dialog.
                        passwordBuff = "";
                        cMessageBox.Show("パスワードが違います。", "エラー");
                    }
                }
                else
                {
                    //パスワードボックス画面でキャンセルしたの場合
                    bPasswordCanceled = true;
                    // ASCII EOT is sent after the user cancels, and the open fails with
                    // bPasswordCanceled set.
                    byte[] eotData = new byte[] { 0x04 };
                    await Task.Delay(20);
                    client.Send(eotData);
                    return false;
                }
                // After three rejected attempts the exchange returns false.
                i_retryPass++;
            }
            return false;
        }
        /// <summary>
        /// Synchronous variant of the exchange that reads the socket directly instead of the
        /// queues. It succeeds only when the first reply of at least 9 bytes contains "Password:"
        /// (decoded as UTF-8) and the reply to the password contains "Access granted". bRetry
        /// reports a first receive that threw or returned 0 bytes.
        /// </summary>
        static bool __Comm_ConfirmWithTelnet(ref bool bRetry)
        {
            UTF8Encoding encUTF8 = new UTF8Encoding();
            bool bRet = true;

            byte[] data = new byte[2048];
            int datalength = data.Length;
            // bRetry starts false and is set only on the two conditions that the caller may try
            // again.
            bRetry = false;
            try
            {
                datalength = client.Receive(data);
            }
            catch (Exception ex)
            {
                SysPm.log.WriteLine(string.Format("D,First receive exception " + ex.Message));
                bRetry = true;
                bRet = false;
            }
            try
            {
                if (datalength >= 9)
                {
                    string repstr = encUTF8.GetString(data, 0, datalength);
                    if (repstr.IndexOf("Password:") >= 0)
                    {
                        var passInputWindow = new WindowsPasswordInput();
                        passInputWindow.Owner = SysPm.mainWin;
                        bool? result = passInputWindow.ShowDialog();
                        if (result == true)
                        {
                            string pass = passInputWindow.pwBox1.Password;
                            byte[] b_pass = encUTF8.GetBytes(pass + "\r");
                            client.Send(b_pass);
                            datalength = client.Receive(data);
                            if (datalength >= 2)
                            {
                                repstr = encUTF8.GetString(data, 0, datalength);
                                if (repstr.IndexOf("Access granted") >= 0)
                                {
                                    bRet = true;
                                }
                                else
                                {
                                    cMessageBox.Show("パスワードが違います。");
                                    bRet = false;
                                }
                            }
                            else
                            {
                                bRet = false;
                            }
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                    else
                    {
                        bRet = false;
                    }
                }
                else if (datalength == 0)
                {
                    // A zero-byte first read asks the caller to retry.
                    bRet = false;
                    bRetry = true;
                }
                else
                {
                    bRet = false;
                }
            }
            catch (Exception ex)
            {
                SysPm.log.WriteLine(string.Format("D,Password send exception " + ex.Message));
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Runs one command exchange. It returns {0} when the link is not open, otherwise waits its
        /// turn on the semaphore, sends a copy of the command with the station digit stamped in,
        /// and picks the serial or Ethernet routine. A reply that fails its checksum is replaced by
        /// {0}. The result always has at least one byte, and a lone zero byte means failure.
        /// </summary>
        public static async Task<byte[]> Comm_Access_Contoroller(byte[] Byte_data_p, int i_WaitTime = 3000, bool b_ResponseMethod = false)
        {
            // The check comes before waiting on the semaphore, because a closed link has no
            // semaphore to wait on.
            if (!IS_Comm_Opened())
            {
                return new byte[] { 0 };
            }
            await semaphoreCom.WaitAsync(); // 他のタスクが処理中なら待機
            string Rx_data = "";
            string str_ComIF = "";
            byte[] Byte_retdata = null;
            byte[] Byte_data = new byte[Byte_data_p.Length];
            int icWaitSaveTime = i_WaitTime;
            bool bcResponseMethodSave = b_ResponseMethod;
            // Working on a copy leaves the caller's array unchanged when the station digit is
            // stamped in.
            Array.Copy(Byte_data_p, Byte_data, Byte_data_p.Length);
            switch (SysPm.NowIF)
            {
                case EmConnect.USB:
                    str_ComIF = "USB";
                    break;
                case EmConnect.RS232C:
                    str_ComIF = "RS232C";
                    break;
                case EmConnect.RS422:
                    str_ComIF = "RS422";
                    break;
                case EmConnect.IPv4:
                    str_ComIF = "IPv4";
                    // On IPv4 and IPv6 only a wait of exactly 3000 ms, the default, is raised to
                    // 10000 ms, and explicit values such as keep-alive's 1500 ms are kept.
                    if (icWaitSaveTime == 3000)
                    {
                        icWaitSaveTime = 10000;
                    }
                    break;
                case EmConnect.IPv6:
                    str_ComIF = "IPv6";
                    if (icWaitSaveTime == 3000)
                    {
                        icWaitSaveTime = 10000;
                    }
                    break;
            }
            b_alive = true;
            bool bCommErr = false;
            try
            {

                if (IS_Comm_Opened())
                {
                    if (i_Com_StationNum != 0)
                    {
                        // Only the first hex digit is written, so station 10 writes 'A' while
                        // station 26 ("1A") writes '1'.
                        string str_Station = i_Com_StationNum.ToString("X");
                        byte[] b_Station = Encoding.GetEncoding("shift_jis").GetBytes(str_Station);
                        if (Byte_data[0] == ':' && Byte_data[1] == ':')
                        {
                            Byte_data[2] = b_Station[0];
                        }
                        else if (Byte_data[0] == 'P' && Byte_data[1] == 'C')
                        {
                            Byte_data[6] = b_Station[0];
                        }
                    }
                    // Stale "PC" lines are dropped so that the wait below can only return a reply
                    // that arrives after this send.
                    if (Byte_data[0] == 'P' && Byte_data[1] == 'C')
                    {
                        ClearQueuePC();
                    }
                    Encoding enc = Encoding.GetEncoding("shift_jis");
                    string strtmp = enc.GetString(Byte_data);

                    // The trailing character, the CR, is dropped from the log line.
                    SysPm.log.WriteLine("T," + str_ComIF + " : " + strtmp.Substring(0, strtmp.Length - 1));
                    Interlocked.Increment(ref currentWaitingTasks);
                    // Commによる通信
                    switch (SysPm.NowIF)
                    {
                        case EmConnect.USB:
                            Byte_retdata = await Comm_Accsess_Serial(Byte_data, icWaitSaveTime, bcResponseMethodSave);
                            break;
                        case EmConnect.RS232C:
                            Byte_retdata = await Comm_Accsess_Serial(Byte_data, icWaitSaveTime, bcResponseMethodSave);
                            break;
                        case EmConnect.RS422:
                            Byte_retdata = await Comm_Accsess_Serial(Byte_data, icWaitSaveTime, bcResponseMethodSave);
                            break;
                        case EmConnect.IPv4:
                            Byte_retdata = await Comm_Accsess_Ether(Byte_data, icWaitSaveTime, bcResponseMethodSave);
                            break;
                        case EmConnect.IPv6:
                            Byte_retdata = await Comm_Accsess_Ether(Byte_data, icWaitSaveTime, bcResponseMethodSave);
                            break;
                        default:
                            Byte_retdata = new byte[1];
                            Byte_retdata[0] = 0x00;
                            SysPm.log.WriteLine(string.Format("E,Comm I/F Error."));
                            break;
                    }

                    // A reply counts as real when it is longer than one byte and does not start
                    // with zero. The checksum check used depends on how the sent command began,
                    // "::" or "PC".
                    if (Byte_retdata.Length > 1)
                    {
                        if (Byte_retdata[0] != 0x00)
                        {
                            Rx_data = Encoding.GetEncoding("shift_jis").GetString(Byte_retdata);
                            if (Byte_data[0] == ':' && Byte_data[1] == ':')
                            {
                                if (!CommSumCheck(Byte_retdata))
                                {
                                    Byte_retdata = new byte[1];
                                    Byte_retdata[0] = 0x00;
                                    SysPm.log.WriteLine(string.Format("ER,::CheckSum"));
                                }
                            }
                            else if (Byte_data[0] == 'P' && Byte_data[1] == 'C')
                            {
                                // A "PC" reply with a wrong checksum becomes {0}. A valid one
                                // whose characters at 11 and 12, just after the three-letter name
                                // at 8 to 10, are not "00" is logged together with the command.
                                if (!InternalCommResponseCheck(Byte_retdata))
                                {
                                    Byte_retdata = new byte[1];
                                    Byte_retdata[0] = 0x00;
                                    SysPm.log.WriteLine("ER,T:" + strtmp);
                                    SysPm.log.WriteLine("ER,CheckSum:" + Rx_data);
                                }
                                else
                                {
                                    if (Rx_data.Length > 13)
                                    {
                                        if (Rx_data.Substring(11, 2) != "00")
                                        {
                                            SysPm.log.WriteLine("ER,T:" + strtmp);
                                            SysPm.log.WriteLine("ER,R:" + Rx_data);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            SysPm.log.WriteLine(string.Format("E,Comm " + str_ComIF + " Communication Error."));
                        }
                    }
                    else
                    {
                        // Only a one-byte result, meaning a timeout or failure, marks a
                        // communication error that starts the error wait.
                        SysPm.log.WriteLine(string.Format("E,Comm " + str_ComIF + " Communication Error."));
                        bCommErr = true;
                    }
                }
            }
            finally
            {
                // The finally block runs even when an exchange throws, so the semaphore is always
                // released. A failing Release, for example on a semaphore disposed by a close, is
                // ignored.
                b_alive_handshake = true;
                b_alive = false;
                try
                {
                    semaphoreCom?.Release();
                }
                catch
                {
                }
                Interlocked.Decrement(ref currentWaitingTasks);
                // The error wait runs after the release, so other commands can use the link while
                // keep-alive picks up the error.
                if(bCommErr)
                {
                    await Comm_Access_Contoroller_Error();
                }
            }
            // Byte_retdata stays null when the link closed between the two IS_Comm_Opened checks,
            // and that case also becomes {0}.
            if (Byte_retdata == null)
            {
                Byte_retdata = new byte[1];
                Byte_retdata[0] = 0x00;
            }

            return Byte_retdata;
        }
        /// <summary>
        /// Writes the command and waits for its reply. For "::" commands it reacts to the status
        /// character at index 4: '#' is final, '$' may wait for a further line, and '%' sends the
        /// str_Reset frame. Afterwards, unless b_ResponseMethod kept the '$' data, the str_Reset
        /// frame is sent and its reply read. "PC" commands just await a normal-queue line.
        /// </summary>
        private static async Task<byte[]> Comm_Accsess_Serial(byte[] Byte_data, int i_wait_time, bool b_ResponseMethod)
        {

            byte[] Byte_RetData = new byte[2048];
            int i_ret_counter = Byte_RetData.Length;

            var Tx_data = Encoding.GetEncoding("shift_jis").GetString(Byte_data);

            // リセットコード読み出し指定
            string str_Reset = "";
            string str_ResReq = "";
            string str_SumCheck = "";
            string tmp;

            if (Byte_data[0] == ':' && Byte_data[1] == ':')
            {
                // str_Reset reuses the command's first five characters followed by "70", a sum
                // check and CR. For example, "::00070" sums the characters at indices 2 to 6 to
                // 247, and the two's complement byte is 9, giving "::0007009\r".
                str_Reset = Tx_data.Substring(0, 5) + "70";
                str_SumCheck = CalculateSumCheck(str_Reset, 3, str_Reset.Length);
                str_Reset = str_Reset + str_SumCheck + "\r";
                str_ResReq = Tx_data.Substring(0, 5) + "71";
                str_SumCheck = CalculateSumCheck(str_ResReq, 3, str_ResReq.Length);
                str_ResReq = str_ResReq + str_SumCheck + "\r";
            }


            int i_byte_counter = 0;
            byte[] buffer = new byte[2048];
            byte[] buffer2 = new byte[2048];
            try
            {
                // データ送信
                int ii = 0;
                // The count always equals the array length, so the whole command is written.
                foreach (byte bSend in Byte_data)
                {
                    ii++;
                }
                if (SP_port != null)
                {
                    if (ii > 0)
                    {
                        SP_port.Write(Byte_data, 0, ii);
                    }
                }
                if (Byte_data[0] == ':' && Byte_data[1] == ':')
                {
                    // The loop repeats while the port exists, and each pass reads one "::" line. A
                    // status character other than '#', '$' or '%' at index 4 simply waits for the
                    // next line.
                    do
                    {
                        i_byte_counter = 0;

                        buffer = await RecieveWait30D(i_wait_time);
                        i_byte_counter = buffer.Length;
                        var strtmp = (Encoding.GetEncoding("shift_jis").GetString(buffer));
                        SysPm.log.WriteLine("R," + SysPm.NowIF.ToString() + " : " + strtmp.Substring(0, strtmp.Length - 1));
                        if (i_byte_counter < 5)
                        {
                            //5バイト未満はヘッダを含まないゴミデータ。
                            //30D遅延未対応のゴミデータ出力の可能性もあるので受信バッファクリアする。
                            ClearQueue30D();
                            b_ResponseMethod = false;
                            break;
                        }
                        //"$"検知を検知
                        if (buffer[4] == '$')
                        {
                            // With b_ResponseMethod set, the '$' line is returned as the reply and
                            // no str_Reset frame follows.
                            if (b_ResponseMethod)
                            {
                                break;
                            }
                            //comTimeOut2をセットする。
                            SP_port.ReadTimeout = SysPm.ap.ComTimeOut2;
                            // Without b_ResponseMethod the read timeout switches to ComTimeOut2.
                            // In ResponseRequestMethod mode it switches back and the loop stops,
                            // and otherwise the loop waits for the next line.
                            if (SysPm.rap.wRespMeth == EmResponseMethod.ResponseRequestMethod)
                            {
                                SP_port.ReadTimeout = SysPm.ap.ComTimeOut;
                                break;
                            }
                        }
                        else if (buffer[4] == '#')
                        {
                            // '#' ends the exchange and restores the normal read timeout.
                            SP_port.ReadTimeout = SysPm.ap.ComTimeOut;
                            break;
                        }
                        else if (buffer[4] == '%')
                        {
                            // A '%' line with "60" at positions 7 and 8 ends the loop without
                            // sending the str_Reset frame here.
                            if (buffer[7] == '6' && buffer[8] == '0')
                            {
                                break;
                            }
                            //リセットコード送信
                            SP_port.WriteLine(str_Reset);// リセットコマンド"::0000700000" 送信
                            SysPm.log.WriteLine("T," + SysPm.NowIF.ToString() + " : " + str_Reset.Substring(0, str_Reset.Length - 1));
                            await Task.Delay(5);
                            //リセットコード受信
                            tmp = await RecieveLineWait30D(1500);            // "::0000700000\r" 受信
                            SysPm.log.WriteLine("R," + SysPm.NowIF.ToString() + " : " + tmp.Substring(0, tmp.Length - 1));
                            // The reply to str_Reset decides the next step: '%' ends the loop,
                            // while '$' reads one more line and then ends it. A timed-out read is
                            // one character long, so Substring throws and the outer catch returns
                            // {0}.
                            if (tmp.Substring(4, 1) == "%")
                            {
                                //comTimeOutへ戻す
                                SP_port.ReadTimeout = SysPm.ap.ComTimeOut;
                                break;
                            }
                            else if (tmp.Substring(4, 1) == "$")
                            {
                                //Dataデータ 
                                tmp = await RecieveLineWait30D(1500);            // "::0000700000\r" 受信
                                SysPm.log.WriteLine("R," + SysPm.NowIF.ToString() + " : " + tmp.Substring(0, tmp.Length - 1));
                                await Task.Delay(5);
                                break;
                            }
                        }

                    } while (SP_port != null);
                    // The port is null only if the link was closed while the exchange waited, and
                    // the caller then receives {0}.
                    if (SP_port == null)
                    {
                        return new byte[1];
                    }
                    // b_ResponseMethod is also false after a short or junk line, so that path too
                    // ends by sending the str_Reset frame and reading its reply, plus one more
                    // line when the reply is '$'.
                    if (b_ResponseMethod == false)
                    {
                        //リセットコード送信
                        SP_port.WriteLine(str_Reset);// リセットコマンド"::0000700000" 送信
                        SysPm.log.WriteLine("T," + SysPm.NowIF.ToString() + " : " + str_Reset.Substring(0, str_Reset.Length - 1));
                        //リセットコード受信
                        tmp = await RecieveLineWait(1500);            // "::0000700000\r" 受信
                        SysPm.log.WriteLine("R," + SysPm.NowIF.ToString() + " : " + tmp.Substring(0, tmp.Length - 1));
                        if (tmp.Length > 4)
                        {
                            if (tmp.Substring(4, 1) == "$")
                            {
                                //Dataデータ
                                tmp = await RecieveLineWait30D(1500);            // "::0000700000\r" 受信
                                SysPm.log.WriteLine("R," + SysPm.NowIF.ToString() + " : " + tmp.Substring(0, tmp.Length - 1));
                            }
                        }
                    }
                    //戻り値の作成
                    i_ret_counter = i_byte_counter;
                    Array.Copy(buffer, Byte_RetData, i_ret_counter);
                }
                //---------------------------------------------------
                //ここから↓↓↓PC->Device通信指示系↓↓↓
                //---------------------------------------------------
                if (Byte_data[0] == 'P' && Byte_data[1] == 'C')
                {
                    // A "PC" reply is taken from the normal queue, and the timeout marker comes
                    // back as {0}.
                    buffer = await RecieveWait(i_wait_time);
                    Byte_RetData = buffer;
                    i_ret_counter = Byte_RetData.Length;
                    SysPm.log.WriteLine("R," + SysPm.NowIF.ToString() + " : " + Encoding.GetEncoding("shift_jis").GetString(Byte_RetData).Substring(0, i_ret_counter - 1));
                }
            }
            catch(Exception ex)
            {
                // Any exception turns the result into {0}.
                Byte_RetData = new byte[1];
                Byte_RetData[0] = 0x00;
                i_ret_counter = 1;
                SysPm.log.WriteLine(string.Format("E,Comm_Accsess_Serial try catch Erorr." + ex.Message));
                SysPm.log.WriteLine(string.Format("D, ") + ex.StackTrace);
                string s = "";
                foreach(byte b in Byte_RetData)
                {
                    if (b != 0)
                    {
                        s += Convert.ToChar(b);
                    }
                }
                
            }

            if (i_ret_counter == 0)
            {
                Byte_RetData = new byte[1];
                Byte_RetData[0] = 0x00;
                i_ret_counter = 1;
            }
            // A command that starts with neither "::" nor "PC" is only written, and the zeroed
            // 2048-byte buffer is returned whole.
            var bRet = new byte[i_ret_counter];
            if (i_ret_counter > 0)
            {
                Array.Copy(Byte_RetData, bRet, i_ret_counter);
            }
            return bRet;
        }
        /// <summary>
        /// Sends all but the last byte, waits 100 ms and then sends that byte. It returns the total
        /// bytes sent, the short count if the first send was partial, 0 for an empty buffer, or -1
        /// on a socket error. For example, "abc\r" goes out as "abc" and then "\r".
        /// </summary>
        public static int Send2(System.Net.Sockets.Socket socket, byte[] buffer)
        {
            int data_size = buffer.Length;
            if (data_size < 1) return 0;
            int total_bytes_sent = 0;
            int offset = 0;
            try
            {
                socket.NoDelay = true; // ダメ元でやっておく
                // For a one-byte buffer this first send is empty, and the single byte goes out
                // after the pause.
                int first_chunk = data_size - 1;  // 最後の1バイトを残す
                int sent = socket.Send(buffer, offset, first_chunk, System.Net.Sockets.SocketFlags.None);
                total_bytes_sent += sent;
                if (sent < first_chunk)
                {
                    return sent; // Partial send (e.g., non-blocking or error)で送信できていない場合は、ここで処理終了。（再送信は呼出し側に任せる）
                }
                Thread.Sleep(100);
                int last_size = 1;
                int last_offset = offset + first_chunk;
                int last_sent = socket.Send(buffer, last_offset, last_size, System.Net.Sockets.SocketFlags.None);
                total_bytes_sent += last_sent;
                return total_bytes_sent;
            }
            catch (SocketException)
            {
                return -1; // Connection error
            }
        }
        /// <summary>
        /// Sends the command, then awaits the first line on the "::" or normal queue. For "::"
        /// commands, unless that line is '$' with b_ResponseMethod set, it awaits a second line,
        /// which becomes the result and whose status character picks the follow-up. It ends with
        /// the str_Reset frame and skips replies until '%' or '#'.
        /// </summary>
        private static async Task<byte[]> Comm_Accsess_Ether(byte[] Byte_data, int i_wait_time, bool b_ResponseMethod)
        {

            byte[] Byte_RetData = new byte[2048];
            int byteRecv = Byte_RetData.Length;

            var Tx_data = Encoding.GetEncoding("shift_jis").GetString(Byte_data);

            // リセットコード読み出し指定
            string str_Reset = "";
            string str_ResReq = "";
            string str_SumCheck = "";
            byte[] Byte_ResetCom = new Byte[10];
            byte[] Byte_ResetRes = new Byte[2048];
            int byteResRes = Byte_ResetRes.Length;
            byte[] Byte_ResReqCom = new Byte[10];
            // str_Reset ends in "70" and str_ResReq in "71", each built from the command's first
            // five characters with a sum check and CR, as in the serial routine.
            if (Byte_data[0] == ':' && Byte_data[1] == ':')
            {
                str_Reset = Tx_data.Substring(0, 5) + "70";
                str_SumCheck = CalculateSumCheck(str_Reset, 3, str_Reset.Length);
                str_Reset = str_Reset + str_SumCheck + "\r";
                Byte_ResetCom = Encoding.GetEncoding("shift_jis").GetBytes(str_Reset);
                str_ResReq = Tx_data.Substring(0, 5) + "71";
                str_SumCheck = CalculateSumCheck(str_ResReq, 3, str_ResReq.Length);
                str_ResReq = str_ResReq + str_SumCheck + "\r";
                Byte_ResReqCom = Encoding.GetEncoding("shift_jis").GetBytes(str_ResReq);
            }

            try
            {
                // データ送信
                int byteSend = client.Send(Byte_data);

                // "::" replies come from the "::" queue and "PC" replies from the normal queue.
                if (Byte_data[0] == ':' && Byte_data[1] == ':')
                {
                    Byte_RetData = await RecieveWait30D(i_wait_time);
                    byteRecv = Byte_RetData.Length;
                }
                else if (Byte_data[0] == 'P' && Byte_data[1] == 'C')
                {
                    Byte_RetData = await RecieveWait(i_wait_time);
                    byteRecv = Byte_RetData.Length;
                }
                // A command that starts with neither prefix awaits nothing, so the zeroed
                // 2048-byte buffer stands as its reply.
                byteRecv = Byte_RetData.Length;
                SysPm.log.WriteLine("R," + SysPm.NowIF.ToString() + " : " + Encoding.GetEncoding("shift_jis").GetString(Byte_RetData).Substring(0, byteRecv - 1));
                if (byteRecv > 1)
                {
                    //送信コマンドのチェック
                    if (Byte_data[0] == ':' && Byte_data[1] == ':')
                    {
                        int i_whole_timeout = 0;
                        int i_timeout2 = 0;
                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        // The loop body runs exactly once, and break leaves it for the timeout and
                        // str_Reset steps below.
                        for (int i = 0; i < 1; i++)
                        {
                            // A '$' first line with b_ResponseMethod set is returned as the reply,
                            // and no further line is read.
                            if (Byte_RetData[4] == '$')
                            {
                                if (b_ResponseMethod)
                                {
                                    //Dataデータのまま値返却
                                    break;
                                }
                            }
                            // In every other case a second "::" line is awaited, and that line
                            // replaces the first as the result.
                            Byte_RetData = await RecieveWait30D(i_wait_time);
                            byteRecv = Byte_RetData.Length;
                            SysPm.log.WriteLine("R," + SysPm.NowIF.ToString() + " : " + Encoding.GetEncoding("shift_jis").GetString(Byte_RetData).Substring(0, byteRecv - 1));
                            // byteRrecv=0の場合は受信できていない状態。
                            if (byteRecv <= 0)
                            {
                                await Task.Delay(1);
                                i_timeout2 = (int)sw.ElapsedMilliseconds;
                                if (i_timeout2 > SysPm.ap.ComTimeOut)
                                {
                                    sw.Stop();
                                }
                            }
                            else
                            {
                                i_timeout2 = 0;
                                sw.Stop();
                                sw.Start();
                            }
                            // A short line, such as the one-byte timeout marker, clears the "::"
                            // queue. It also forces b_ResponseMethod false, so the str_Reset
                            // sequence below still runs.
                            if (byteRecv < 5)
                            {
                                //byteRecv=1: 受信データなし 
                                //5バイト未満はヘッダを含まないゴミデータ。
                                ClearQueue30D();
                                b_ResponseMethod = false;
                                break;
                            }
                            // '#' restores the normal receive timeout.
                            if (Byte_RetData[4] == '#')
                            {
                                client.ReceiveTimeout = SysPm.ap.ComTimeOut;
                                break;
                            }
                            //"$"検知を検知
                            else if (Byte_RetData[4] == '$')
                            {
                                if (b_ResponseMethod)
                                {
                                    //Dataデータのまま値返却
                                    break;
                                }
                                // For '$', the longer ComTimeOut2 applies. In
                                // ResponseRequestMethod mode the str_ResReq frame is also sent
                                // after 20 ms, and its reply is left in the queue.
                                client.ReceiveTimeout = SysPm.ap.ComTimeOut2;
                                if (SysPm.rap.wRespMeth == EmResponseMethod.ResponseRequestMethod)
                                {
                                    //ステータス復元作業
                                    await Task.Delay(20);
                                    byteSend = client.Send(Byte_ResReqCom);
                                    SysPm.log.WriteLine("T," + SysPm.NowIF.ToString() + " : " + Encoding.GetEncoding("shift_jis").GetString(Byte_ResReqCom).Substring(0, byteSend - 1));
                                    await Task.Delay(5);
                                }
                            }
                            else if (Byte_RetData[4] == '%')
                            {
                                // For '%', the str_Reset frame is sent and its reply read. A '%'
                                // reply restores the timeout, while '$' reads one more line and
                                // then sends the original command again.
                                ++i_whole_timeout;
                                //リセットコード送信
                                await Task.Delay(20);
                                byteSend = client.Send(Byte_ResetCom);
                                SysPm.log.WriteLine("T," + SysPm.NowIF.ToString() + " : " + Encoding.GetEncoding("shift_jis").GetString(Byte_ResetCom).Substring(0, byteSend - 1));
                                await Task.Delay(5);

                                //リセットコード受信
                                Byte_ResetRes = await RecieveWait30D(i_wait_time);
                                byteResRes = Byte_ResetRes.Length;
                                SysPm.log.WriteLine("R," + SysPm.NowIF.ToString() + " : " + Encoding.GetEncoding("shift_jis").GetString(Byte_ResetRes).Substring(0, byteResRes - 1));
                                // A reply shorter than 5 bytes makes this index throw, and the
                                // catch turns the result into {0}.
                                if (Byte_ResetRes[4] == '%')
                                {
                                    client.ReceiveTimeout = SysPm.ap.ComTimeOut;
                                }
                                else if (Byte_ResetRes[4] == '$')
                                {
                                    Byte_ResetRes = await RecieveWait30D(i_wait_time);
                                    byteResRes = Byte_ResetRes.Length;
                                    SysPm.log.WriteLine("R," + SysPm.NowIF.ToString() + " : " + Encoding.GetEncoding("shift_jis").GetString(Byte_ResetRes).Substring(0, byteResRes - 1));

                                    //データ再送信
                                    await Task.Delay(20);
                                    byteSend = client.Send(Byte_data);
                                    SysPm.log.WriteLine("T," + SysPm.NowIF.ToString() + " : " + Encoding.GetEncoding("shift_jis").GetString(Byte_data).Substring(0, byteSend - 1));
                                    await Task.Delay(5);
                                }
                            }
                        }
                        if (i_timeout2 > SysPm.ap.ComTimeOut)
                        {
                            Byte_RetData[0] = 0x00;
                            byteRecv = 1;
                            SysPm.log.WriteLine(string.Format("E,Comm_Accsess_Ether TimeOut"));
                        }
                        // Unless the '$' data is being returned, the str_Reset frame is always
                        // sent at the end.
                        if (!b_ResponseMethod)
                        {
                            //リセットコード送信
                            await Task.Delay(20);
                            byteSend = client.Send(Byte_ResetCom);
                            SysPm.log.WriteLine("T," + SysPm.NowIF.ToString() + " : " + Encoding.GetEncoding("shift_jis").GetString(Byte_ResetCom).Substring(0, byteSend - 1));
                            await Task.Delay(5);
                            // Reads up to 101 replies, each with a 10 s limit. A '%' or '#' at
                            // index 4 ends the loop, while '$' and any other character lead to the
                            // next read. These replies never change the returned result.
                            for (int i = 0; i <= 100; i++)
                            {
                                //リセットコード受信
                                Byte_ResetRes = await RecieveWait30D(10000);
                                byteResRes = Byte_ResetRes.Length;
                                SysPm.log.WriteLine("R," + SysPm.NowIF.ToString() + " : " + Encoding.GetEncoding("shift_jis").GetString(Byte_ResetRes).Substring(0, byteResRes - 1));
                                if (Byte_ResetRes[4] == '%')
                                {
                                    break;
                                }
                                else if (Byte_ResetRes[4] == '$')
                                {
                                    await Task.Delay(5);
                                    continue;
                                }
                                else if (Byte_ResetRes[4] == '#')
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    //受信データが1文字もなければ、0x00に置換して返却。
                    Byte_RetData[0] = 0x00;
                    byteRecv = 1;
                }
            }
            catch (Exception ex)
            {
                // Whatever array was last assigned has its first byte zeroed and is trimmed to one
                // byte, so the caller receives {0}.
                Byte_RetData[0] = 0x00;
                byteRecv = 1;
                SysPm.log.WriteLine(string.Format("E,Comm_Accsess_Ether try catch Erorr." + ex.Message));
                SysPm.log.WriteLine(string.Format("D, ") + ex.StackTrace);
            }

            if (byteRecv == 0)
            {
                Byte_RetData[0] = 0x00;
                byteRecv = 1;
            }
            // The result is trimmed to the received length.
            var bRet = new byte[byteRecv];
            Array.Copy(Byte_RetData, bRet, byteRecv);
            return bRet;
        }
        // ダミーのログ読出し位置（LGSで先頭に戻る）
        private static int iDummyLogNo = 0;
        /// <summary>
        /// Builds canned replies without a device. Input that starts with neither "::" nor "PC" is
        /// returned as it is. For "::" the command code picks the reply, and for "PC" the
        /// three-letter name does. An unknown code leaves str_Datagram empty, so an empty array
        /// comes back. iDummyLogNo stores the LRN read position.
        /// </summary>
        public static byte[] Comm_Accsess_Dummy(byte[] Byte_data)
        {
            string str_Datagram = "";
            string inputString = System.Convert.ToChar(Byte_data[0]).ToString() + System.Convert.ToChar(Byte_data[1]).ToString();

            if (inputString.Substring(0, 2) != "::" && inputString.Substring(0, 2) != "PC")
            {
                return (Byte_data);
            }

            if (inputString.Substring(0, 2) == "::")
            {
                string responseCheckString;
                string caiculateCheckString;
                bool appearedPosition;
                string dstring;
                string edstring;

                responseCheckString = "";
                caiculateCheckString = "";
                appearedPosition = false;
                //Responseチェックサム計算用文字列とチェック対象文字列
                foreach (byte b in Byte_data)
                {
                    // Each '?' is dropped, including any after the first. Characters before the
                    // first '?' form the head, and the rest form the body from which the reply is
                    // built.
                    if (System.Convert.ToChar(b) == '?')
                    {
                        appearedPosition = true;
                    }
                    else
                    {
                        if (appearedPosition == false)
                        {
                            responseCheckString += System.Convert.ToChar(b);
                        }
                        if (appearedPosition == true)
                        {
                            caiculateCheckString += System.Convert.ToChar(b);
                        }
                    }
                }

                // dstring is the body without its last three characters, and the first two
                // characters pick the case.
                dstring = caiculateCheckString.Substring(0, caiculateCheckString.Length - 3);
                edstring = caiculateCheckString.Substring(0, 2);
                switch (edstring)
                {
                    case ("10")://コマンド一括読み書き指定
                                //読み込んだコードの数だけ「ABCDEFGHIJKLMNOPQRST」を戻す。

                        int intCount = System.Convert.ToInt32(caiculateCheckString.Substring(9, 4), 16);
                        string strData = "";
                        int intAdr;

                        // Returns as many letters as the hex count at body positions 9 to 12
                        // gives. The letters run A to T and then repeat, so a count of "0003"
                        // yields "ABC" and the 21st letter is 'A' again.
                        for (int i = 0; i < (intCount); i++)
                        {
                            intAdr = 65 + i % 20;
                            strData = strData + Encoding.ASCII.GetString(new byte[] { (byte)(intAdr) });
                        }
                        dstring = caiculateCheckString.Substring(0, 14);
                        str_Datagram = responseCheckString + "#" + dstring + strData + "@@\r";
                        break;

                    case ("12")://コマンド登録指定
                                //ACK返却
                        str_Datagram = responseCheckString + "#" + caiculateCheckString.Substring(0, 6) + "1234" + "@@" + "\r";
                        break;
                    // These codes all echo the first 18 body characters, and "60" below echoes the
                    // first 14.
                    case ("13")://コマンド実行指定
                    case ("14")://コマンド実行指定
                    case ("23")://コマンド実行指定
                    case ("24")://コマンド実行指定
                    case ("40")://コマンド実行指定
                    case ("41")://コマンド実行指定
                        dstring = caiculateCheckString.Substring(0, 18);
                        str_Datagram = responseCheckString + "#" + dstring + "@@" + "\r";
                        break;
                    case ("60")://コマンド実行指定
                        dstring = caiculateCheckString.Substring(0, 14);
                        str_Datagram = responseCheckString + "#" + dstring + "@@" + "\r";
                        break;

                    // Same letter pattern as "10", but the count comes from body positions 6 to 9.
                    case ("15")://Index指定Data読み出し指定
                        string strData3 = "";
                        int intCount3 = System.Convert.ToInt32(caiculateCheckString.Substring(6, 4), 16);
                        for (int i4 = 0; i4 < (intCount3); i4++)
                        {
                            int ii = 65 + i4 % 20;
                            strData3 = strData3 + Encoding.ASCII.GetString(new byte[] { (byte)(ii) });
                        }
                        str_Datagram = responseCheckString + "#" + dstring + strData3 + "@@" + "\r";
                        break;

                    case ("1C")://Index指定Data改善指定
                        string strIndexCount = caiculateCheckString.Substring(5, 4);
                        string str_IndexData = caiculateCheckString.Substring(9, 4);
                        string str_IndexResData = "";
                        int i_IndexCount = System.Convert.ToInt32(str_IndexData, 16);
                        // The block repeats count+1 times, each with i_IndexCount letters. The
                        // status field is (count+1)×32 in decimal, padded to four digits, so a
                        // count of "0001" gives "0064".
                        int i_IndexRes = System.Convert.ToInt32(strIndexCount, 16) + 1;
                        for (int i = 0; i < i_IndexRes; i++)
                        {
                            for (int ii = 0; ii < i_IndexCount; ii++)
                            {
                                str_IndexResData = str_IndexResData + Encoding.ASCII.GetString(new byte[] { (byte)(65 + ii % 20) });
                            }
                        }
                        int i_IndexResStatusData = i_IndexRes * 32;
                        string str_IndexResStatusData = String.Format("{0:0}", i_IndexResStatusData);
                        str_IndexResStatusData = str_IndexResStatusData.PadLeft(4, '0');
                        str_Datagram = responseCheckString + "#" + dstring + str_IndexResData + str_IndexResStatusData + "@@" + "\r";
                        break;

                    case ("20")://コマンド一括読み書き指定
                        System.Convert.ToInt32(caiculateCheckString.Substring(9, 4), 16);
                        str_Datagram = responseCheckString + "#" + dstring.Substring(0, 14) + "@@" + "\r";
                        break;

                    case ("22"):
                        str_Datagram = responseCheckString + "#" + dstring.Substring(0, 6) + "@@" + "\r";
                        break;

                    // Drops as many trailing characters of dstring as the hex count at body
                    // positions 6 to 9 gives.
                    case ("25")://Data書き込み指定
                        int i_WrReadCnt = System.Convert.ToInt32(caiculateCheckString.Substring(6, 4), 16);
                        string str_WrData = dstring.Substring(0, dstring.Length - i_WrReadCnt);
                        str_Datagram = responseCheckString + "#" + str_WrData + "@@" + "\r";
                        break;
                    // Like "25", but the count comes from positions 9 to 12 and "12" is added
                    // before the end marker.
                    case ("2C")://Index指定Data改善書き込み指定
                        int i_IndexWrReadCnt = System.Convert.ToInt32(caiculateCheckString.Substring(9, 4), 16);
                        string str_indexWrData = dstring.Substring(0, dstring.Length - i_IndexWrReadCnt);
                        str_Datagram = responseCheckString + "#" + str_indexWrData + "12" + "@@" + "\r";
                        break;

                    case ("30")://PBモード切替指定
                        string str_bMData = dstring.Substring(0, 14);
                        str_Datagram = responseCheckString + "#" + str_bMData + "@@" + "\r";
                        break;
                    case ("31")://時刻調整要求
                        dstring = caiculateCheckString.Substring(0, 6);
                        str_Datagram = responseCheckString + "#" + dstring + "@@" + "\r";
                        break;
                    case ("35")://測距スタート
                        string str_mData = dstring.Substring(0, dstring.Length - 1);
                        str_Datagram = responseCheckString + "#" + str_mData + "@@\r";
                        break;
                    case ("36")://測距データ要求
                        str_Datagram = responseCheckString + "#" + caiculateCheckString;
                        break;
                    case ("37")://測距ストップ
                        string str_mStopData = dstring.Substring(0, dstring.Length - 1);
                        str_Datagram = responseCheckString + "#" + str_mStopData + "@@\r";
                        break;
                    case ("50")://アンテナ切替指定
                        dstring = caiculateCheckString.Substring(0, 14);
                        str_Datagram = responseCheckString + "#" + dstring + "50@@" + "\r";
                        break;
                    case ("51")://時刻読み出し指定
                        dstring = caiculateCheckString.Substring(0, 6);
                        str_Datagram = responseCheckString + "#" + dstring + "@@" + "\r";
                        break;
                    case ("52")://時刻設定指定
                        dstring = caiculateCheckString.Substring(0, 14);
                        str_Datagram = responseCheckString + "#" + dstring + "@@" + "\r";
                        break;
                    case ("53")://アンテナ切替要求
                        dstring = caiculateCheckString.Substring(0, 6);
                        str_Datagram = responseCheckString + "#" + dstring + "50@@" + "\r";
                        break;
                    case ("55")://自動時刻設定状態切替指定
                        str_Datagram = responseCheckString + "#" + caiculateCheckString;
                        break;

                    case ("70")://リセット指定
                        str_Datagram = responseCheckString + "#" + caiculateCheckString;
                        break;
                }
            }
            else
            {
                // The three characters at 8 to 10 always make a 3-character name, so the length
                // switch always reaches case 3.
                if (inputString.Substring(0, 2) == "PC")
                {
                    string str_dst = System.Convert.ToChar(Byte_data[8]).ToString() +
                                    System.Convert.ToChar(Byte_data[9]).ToString() +
                                    System.Convert.ToChar(Byte_data[10]).ToString();
                    if (str_dst != null)
                    {
                        switch (str_dst.Length)
                        {
                            case 3:
                                switch (str_dst)
                                {
                                    case ("CHK"):
                                        str_Datagram = "PC000F0RCHK00028E" + '\r';
                                        break;

                                    case ("STS"):
                                        {
                                            //本体状態数値データ要求
                                            string str_shs = System.Convert.ToChar(Byte_data[11]).ToString() +
                                                             System.Convert.ToChar(Byte_data[12]).ToString() +
                                                             System.Convert.ToChar(Byte_data[13]).ToString() +
                                                             System.Convert.ToChar(Byte_data[14]).ToString();

                                            // The four characters at 11 to 14 pick a fixed status
                                            // frame, and any other value leaves the reply empty.
                                            switch (str_shs)
                                            {
                                                case "COMM":
                                                    str_Datagram = "PC00000RSTS00\"PS24V\":\"1\",\"PSUSB\":\"0\".\"ANTCN0\":\"0\",\"ANTCN1\":\"1\",\"USBCN\":\"1\",\"ETHL\":\"1\",\"USBS\":\"10\",\"USBR\":\"52\",\"232S\":\"53\",\"232R\":\"65\",\"422S\":\"76\",\"422R\":\"78\",\"ET0S\":\"84\",\"ET0R\":\"86\",\"ET1S\":\"91\",\"ET1R\":\"96\",\"AT0S\":\"2\",\"AT0R\":\"8\",\"AT1S\":\"14\",\"AT1R\":\"12\",\"AT0T\":\"7\",\"AT1T\":\"2\",\"ERR\":\"0\"0000\r";
                                                    break;

                                                case "IOLD":
                                                    str_Datagram = "PC00000RSTS00\"I0\":\"0\",\"I1\":\"1\",\"I2\":\"0\",\"I3\":\"1\",\"I4\":\"0\",\"I5\":\"1\",\"I6\":\"0\",\"I7\":\"1\",\"OA0\":\"0\",\"OA1\":\"0\",\"OA2\":\"1\",\"OA3\":\"1\",\"OB0\":\"1\",\"OB1\":\"1\",\"OB2\":\"0\",\"OB3\":\"0\",\"OB4\":\"1\",\"OB5\":\"0\",\"OB6\":\"1\",\"OB7\":\"0\",\"AT0\":\"3\",\"AT1\":\"4\"0000" + '\r';
                                                    break;

                                                case "COND":
                                                    str_Datagram = "PC00000RSTS00\"NT\":\"2025/6/25 12:00:00\",\"OT\":\"2/6/18 10:12:19\",\"UT\":\"2026/1/1 12:00:00\"0000\r";
                                                    break;
                                            }
                                        }
                                        break;

                                    case "RDC":
                                        break;

                                    case ("WRC"):
                                        break;

                                    case ("CRW"):
                                        break;

                                    // Resets the read position used by LRN.
                                    case ("LGS"):
                                        iDummyLogNo = 0;
                                        str_Datagram = "PC00130RLGS0000080354\r";
                                        break;
                                    case ("LOG"):
                                    case ("LRN"):
                                        //データの取得指定（LRNはLGS以降の次のデータ）
                                        int iKeyNo;
                                        // LRN takes the next position and advances it, while LOG
                                        // parses positions 11 to 14 as a decimal index, for
                                        // example "0012" as 12. int.Parse throws on non-digits.
                                        if (str_dst == "LRN")
                                        {
                                            iKeyNo = iDummyLogNo++;
                                        }
                                        else
                                        {
                                            string str_sKeyarrayNo = System.Convert.ToChar(Byte_data[11]).ToString() +
                                                                     System.Convert.ToChar(Byte_data[12]).ToString() +
                                                                     System.Convert.ToChar(Byte_data[13]).ToString() +
                                                                     System.Convert.ToChar(Byte_data[14]).ToString();

                                            iKeyNo = int.Parse(str_sKeyarrayNo);
                                        }

                                        switch (iKeyNo)
                                        {
                                            case 0:
                                                str_Datagram = "{\"kind \": \"電源 \",\"time \": \"2025/01/01 12:00:00 \",\"level \": \"通知 \",\"contents \": \"24V電源ON \"}";
                                                break;
                                            case 1:
                                                str_Datagram = "{\"kind \": \"自己診断 \",\"time \": \"2025/01/01 12:00:00 \",\"level \": \"通知 \",\"contents \": \"アンテナ0接続検出 \"}";
                                                break;
                                            case 2:
                                                str_Datagram = "{\"kind \": \"コマンド \",\"time \": \"2025/01/01 12:00:00 \",\"level \": \"通知 \",\"command_if \": \"イーサネット ポート0 \",\"command_io \": \"入力 \",\"contents \": \"::00?100*000000001H@@\"}";
                                                break;
                                            case 3:
                                                str_Datagram = "{\"kind \": \"コマンド \",\"time \": \"2025/01/01 12:00:00 \",\"level \": \"通知 \",\"command_if \": \"イーサネット ポート0 \",\"command_io \": \"入力 \",\"contents \": \"::00%005E@@\"}";
                                                break;
                                            case 4:
                                                str_Datagram = "{\"kind \": \"RS-422 \",\"time \": \"2025/01/01 12:00:00 \",\"level \": \"警告 \",\"contents \": \"フレーミングエラー \"}";
                                                break;
                                            case 5:
                                                str_Datagram = "{\"kind \": \"イーサネット \",\"time \": \"2025/01/01 12:00:00 \",\"level \": \"通知 \",\"contents \": \"リンクアップ \"}";
                                                break;
                                            case 6:
                                                str_Datagram = "{\"kind \": \"USB \",\"time \": \"2025/01/01 12:00:00 \",\"level \": \"通知 \",\"contents \": \"USB接続検出 \"}";
                                                break;
                                            case 7:
                                                str_Datagram = "{\"kind \": \"DS-60MU設定用ソフトウェア \",\"time \": \"2025/01/01 12:00:00 \",\"level \": \"通知 \",\"command_if \": \"イーサネット ポート0 \",\"command_io \": \"入力 \",\"contents \": \"設定書き込み \"}";
                                                break;
                                            case 8:
                                                str_Datagram = "PC00EB0RLOG00eyJraW5kIjogIkRTLTYwTVXoqK3lrprnlKjjgr3jg5Xjg4jjgqbjgqfjgqIiLCJ0aW1lIjogIjIwMDAvMDEvMDEgMDA6MDA6MDAiLCJsZXZlbCI6ICLpgJrnn6UiLCJjb21tYW5kX2lmIjogIlJTNDIyIiwiY29tbWFuZF9pbyI6ICLlhaXlipsiLCJjb21tYW5kIjogIuaOpee2mumWi+WniyJ94F14" + "\r";
                                                break;
                                        }
                                        // Entries 0 to 7 are JSON text, sent as Base64 of their
                                        // UTF-8 bytes. Entry 8 is already a complete frame, and
                                        // LOG with any higher index stays empty.
                                        if (iKeyNo < 8)
                                        {
                                            str_Datagram = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str_Datagram));
                                        }
                                        // LRN without an entry returns just "1", which still gets
                                        // the frame header below.
                                        if (str_dst == "LRN")
                                        {
                                            // LRNはデータの前に終了フラグ（0:データあり、1:データなし）
                                            str_Datagram = (iKeyNo < 8) ? "0" + str_Datagram : "1";
                                        }
                                        if (iKeyNo < 8 || str_dst == "LRN")
                                        {
                                            //DataRespose総文字数は4桁の16進のデータであらわすこと。
                                            int i_LogRspLength = str_Datagram.Length + 15;
                                            // The declared length is the data length plus 15,
                                            // written as four hex digits, and it equals the total
                                            // frame length minus 3. For example, LRN with no data
                                            // has 1 data character, so the length is 16 ("0010")
                                            // and the frame is 19 bytes.
                                            string str_LogRspLength = string.Format("{0:X}", i_LogRspLength);
                                            str_LogRspLength = str_LogRspLength.PadLeft(4, '0');// i.e 00CC
                                            str_Datagram = "PC" + str_LogRspLength + "0R" + str_dst + "00" + str_Datagram;
                                            int i_LogCheckSum = 0;
                                            // The checksum adds the first byte of each character
                                            // after "PC", up to the end of the frame so far.
                                            // Base64 and the header are ASCII, so this is one byte
                                            // per character.
                                            for (int ii = 0; ii < str_Datagram.Length - 2; ii++)
                                            {
                                                byte[] Byte_Data = new byte[10];
                                                Byte_Data = Encoding.UTF8.GetBytes(str_Datagram.Substring(ii + 2, 1));
                                                i_LogCheckSum += Byte_Data[0];
                                            }
                                            // Only the low 16 bits are kept, sent as four hex
                                            // digits before the CR, which matches what
                                            // InternalCommResponseCheck expects.
                                            i_LogCheckSum = i_LogCheckSum & 0xFFFF;
                                            string str_LogCheckSum = string.Format("{0:X}", i_LogCheckSum);
                                            str_LogCheckSum = str_LogCheckSum.PadLeft(4, '0');
                                            str_Datagram = str_Datagram + str_LogCheckSum + '\r';
                                        }

                                        break;

                                    case ("LGE"):
                                        //データの終了指定
                                        str_Datagram = "PC000F0RLGE000290" + '\r';
                                        break;

                                    case ("LGC"):
                                        //全データのクリア指定
                                        str_Datagram = "PC000F0RLGC000000" + '\r';
                                        break;

                                    case ("INI"):
                                        //初期値設定要求
                                        str_Datagram = "PC00000RINI000000" + '\r';
                                        break;

                                    case ("UPD"):
                                        str_Datagram = "PC000F0RUPD0002A1" + '\r';
                                        break;

                                    case ("RST"):
                                        //*リセット処理*;
                                        str_Datagram = "PC00000RRTS000000" + '\r';
                                        break;
                                }
                                break;
                        }
                    }
                }
            }
            return (System.Text.Encoding.GetEncoding("shift_jis").GetBytes(str_Datagram));
        }
        /// <summary>
        /// Keep-alive is disabled first, so the monitor ends instead of treating the close as a
        /// lost link. The routine then closes the port for the current NowIF and disposes the
        /// semaphore, after which IS_Comm_Opened reports closed.
        /// </summary>
        public static void Comm_Close_Contoroller()
        {
            string str_ComIF = "";
            StopKeepAlive();

            switch (SysPm.NowIF)
            {
                case EmConnect.USB:
                    Comm_Close_Serial();
                    str_ComIF = "USB";
                    break;
                case EmConnect.RS232C:
                    Comm_Close_Serial();
                    str_ComIF = "RS232C";
                    break;
                case EmConnect.RS422:
                    Comm_Close_Serial();
                    str_ComIF = "RS422";
                    break;
                case EmConnect.IPv4:
                    Comm_Close_Ether();
                    str_ComIF = "IPv4";
                    break;
                case EmConnect.IPv6:
                    Comm_Close_Ether();
                    str_ComIF = "IPv6";
                    break;
            }
            semaphoreCom?.Dispose();
            semaphoreCom = null;
            SysPm.bConnected = false;

            SysPm.log.WriteLine(string.Format("E,Comm {0} Close.", str_ComIF));
        }
        private static void Comm_Close_Serial()
        {
            try
            {
                if (SP_port == null)
                {
                    return;
                }
                //受信スレッド停止
                StopReceiveThread_Serial();
                // The receive thread is stopped before the port closes, so it is not reading while
                // Close and Dispose run. Any exception still leaves the port null and both flags
                // cleared.
                if (SP_port.IsOpen)
                {
                    SP_port.Close();
                }
                SP_port.Dispose();
                SP_port = null;
                SysPm.bConnected = false;
                SysPm.bOpened = false;
            }
            catch
            {
                SP_port = null;
                SysPm.bConnected = false;
                SysPm.bOpened = false;
            }
        }
        /// <summary>
        /// Stops the receive thread, then shuts the socket down in both directions and closes it.
        /// Each step ignores its own exception, and the socket and flags are always cleared.
        /// </summary>
        private static void Comm_Close_Ether()
        {
            if (client == null)
            {
                return;
            }
            //受信スレッド停止
            StopReceiveThread_Ether();
            try
            {
                //--------------切断試行始まり
                client?.Shutdown(System.Net.Sockets.SocketShutdown.Both);
            }
            catch
            {
            }
            try
            {
                client?.Close();
            }
            catch
            {
            }
            //--------------切断試行終わり
            client = null;
            SysPm.bConnected = false;
            SysPm.bOpened = false;
        }
        public static bool IS_Comm_Opened()
        {
            bool b_res = false;
            // Without a semaphore the link counts as closed, even if the port or socket is still
            // open.
            if (semaphoreCom == null)
            {
                return b_res;
            }
            switch (SysPm.NowIF)
            {
                case EmConnect.USB:
                case EmConnect.RS232C:
                case EmConnect.RS422:
                    if (SP_port != null)
                    {
                        b_res = SP_port.IsOpen;
                    }
                    break;
                case EmConnect.IPv4:
                case EmConnect.IPv6:
                    if (client != null)
                    {
                        // Socket.Connected reflects the last send or receive, so a peer that drops
                        // silently can still read as connected until an operation fails.
                        b_res = client.Connected;
                    }
                    break;
            }
            return b_res;
        }
        /// <summary>
        /// The keep-alive wait loop checks this flag in each slice and ends the monitor once it is
        /// false.
        /// </summary>
        public static void StopKeepAlive()
        {
            b_EnableKeepAlive = false;
        }
        /// <summary>
        /// Called after each successful open, so a fresh link starts without a pending error.
        /// </summary>
        public static void InitializeKeepAliveFlg()
        {
            b_EnableKeepAlive = true;
            bCommErrOccurred = false;
        }

        /// <summary>
        /// True when no keep-alive monitor is counted as running.
        /// </summary>
        public static bool QuestEndKeepAlive()
        {
            bool b_ret = false;
            if (keepAliveTaskCount == 0)
            {
                //KeepAlive終了済み
                b_ret = true;
            }
            return b_ret;
        }
        private static async Task Comm_Access_Contoroller_Error()
        {
            // The wait runs only while a monitor exists and is not in the middle of its own check.
            if (keepAliveTaskCount == 0 || bKeepAliveRecive == true)
            {
                return;
            }
            bCommErrOccurred = true;
            // The error flag is raised and the routine waits up to 20 slices of a tenth of the
            // period, 2 s at the default, for keep-alive to clear it. Keep-alive then skips its
            // check and counts the error as a failure.
            int delay_time = i_keepAlive_delay / 10;
            for (var i_keep_alive_delay_roop = 0; i_keep_alive_delay_roop < 20; i_keep_alive_delay_roop++)
            {
                await Task.Delay(delay_time);
                if(!bCommErrOccurred)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Runs a single monitor. Every period it sends a "PC" CHK frame through
        /// Comm_Access_Contoroller. After two failures in a row it closes the link and asks the
        /// user whether to reconnect. It also handles reboot requests and ends when keep-alive is
        /// disabled.
        /// </summary>
        public static async Task  Com_KeepAlive()
        {
            // Comm_Open_Contoroller calls this while a reconnect runs inside the loop, and the
            // early return keeps the existing loop as the only monitor.
            if (keepAliveTaskCount > 0)
            {
                //監視中の場合は再開のみ
                b_EnableKeepAlive = true;
                return;
            }
            keepAliveTaskCount++;
            // The "bbbb" and "ssss" placeholders are replaced in place. The 16-byte text becomes
            // length "000D" and checksum "022D" (the sum of "000D0SCHK" is 557), giving
            // "PC000D0SCHK022D\r".
            string command = "PC" + "bbbb" + "0SCHK" + "ssss" + "\r";
            var enc = Encoding.GetEncoding("shift_jis");
            byte[] SendKeepAlive = enc.GetBytes(command);
            Comm_InternalCommandSet(SendKeepAlive, command.Length);
            enc.GetString(SendKeepAlive);
            string str_ComIF = SysPm.NowIF.ToString();
            SysPm.log.WriteLine(string.Format("E,{0} Start Keep Alive.", str_ComIF));
            // Counts consecutive failures: the first only increments it, and the second closes the
            // link.
            int retryCount = 0;
            b_EnableKeepAlive = true;

            bRebootReqest = false;
            while (true)
            {
                bool b_30Dcommand_bk = false;
                if (b_EnableKeepAlive)
                {
                    string RetString = "";
                    // An error reported by another command replaces this check and counts as a
                    // failed one.
                    if (!bCommErrOccurred)
                    {
                        b_30Dcommand_bk = b_30Dcommand;

                        bKeepAliveRecive = true;

                        RetString = await Com_KeepAlive_Sub(SendKeepAlive);

                        // A failed check right after a '$' "::" frame waits up to 9 s for a late
                        // "PC" reply on the normal queue, and a valid reply counts as success.
                        if (RetString == "")
                        {
                            if (b_30Dcommand_bk)
                            {
                                var BKAreceive = await RecieveWait(9000);
                                bKeepAliveRecive = false;
                                if (BKAreceive != null && InternalCommResponseCheck(BKAreceive))
                                {
                                    RetString = Encoding.GetEncoding("shift_jis").GetString(BKAreceive);
                                }
                                else
                                {
                                    RetString = "";
                                    bCommErrOccurred = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        RetString = "";
                        bCommErrOccurred = false;
                    }
                    // Failure means the link is not open or the reply is at most one character,
                    // and the empty string counts.
                    if (!IS_Comm_Opened() || (RetString != null && RetString.Length <= 1))
                    {
                        b_30Dcommand_bk = false;
                        // Only a second failure in a row closes the link and shows the reconnect
                        // prompt.
                        if (retryCount > 0)
                        {
                            retryCount = 0;
                            Comm_Close_Contoroller();
                            SysPm.log.WriteLine(string.Format("E,{0} MsgBox Disconnected Keep Alive.", str_ComIF));
                            MessageBoxResult ret3 = cMessageBox.Show(Properties.Resources.DisconnectedKeepAlive, Properties.Resources.Confirm, MessageBoxButton.YesNo);
                            if (ret3 == MessageBoxResult.No)
                            {
                                SysPm.log.WriteLine(string.Format("E,{0} MsgBox No Keep Alive.", str_ComIF));
                                SysPm.mainWin.page_MainMenu.ShowConnectMenu();
                            }
                            // Each "Yes" retries the full open. A failed open asks again, and "No"
                            // returns to the connection menu.
                            while (ret3 == MessageBoxResult.Yes)
                            {
                                SysPm.log.WriteLine(string.Format("E,{0} MsgBox Yes Keep Alive.", str_ComIF));
                                cMessageBox.Close();
                                if (!await Comm_Open_Contoroller())
                                {
                                    SysPm.log.WriteLine(string.Format("E,{0} MsgBox Connect Retry Keep Alive.", str_ComIF));
                                    ret3 = cMessageBox.Show(Properties.Resources.ConnectKeepAliveRetry, Properties.Resources.Confirm, MessageBoxButton.YesNo);
                                    if (ret3 == MessageBoxResult.No)
                                    {
                                        SysPm.log.WriteLine(string.Format("E,{0} MsgBox Connect Retry No Keep Alive.", str_ComIF));
                                        SysPm.mainWin.page_MainMenu.ShowConnectMenu();
                                        break;
                                    }
                                    continue;
                                }
                                // A successful reconnect sets b_30Dcommand_bk, which skips the
                                // disconnect below and keeps the loop running with the failure
                                // count reset.
                                if (IS_Comm_Opened())
                                {
                                    SysPm.log.WriteLine(string.Format("E,{0} MsgBox Connected Keep Alive.", str_ComIF));
                                    await Task.Delay(1000);
                                    cMessageBox.Show(Properties.Resources.ConnectedKeepAlive, Properties.Resources.NotifyLogSave, MessageBoxButton.OK);
                                    b_30Dcommand_bk = true;
                                    SysPm.bConnected = true;
                                    retryCount = 0;
                                    SysPm.UI4Connect(true);
                                }
                                else
                                {
                                    SysPm.DisconnectDevice();
                                }
                                break;
                            }
                            // Otherwise the device is disconnected and the monitor stops.
                            if (!b_30Dcommand_bk)
                            {
                                SysPm.DisconnectDevice();
                                break;
                            }
                        }

                        if (!b_30Dcommand_bk)
                        {
                            retryCount++;
                            SysPm.log.WriteLine(string.Format("E,{0} Status NG {1} Keep Alive.", str_ComIF, retryCount));
                        }
                    }
                    else
                    {
                        retryCount = 0;
                        // When SysPm.QuestTitleConnect() reports an interface other than NowIF,
                        // the connected flag and the UI are refreshed.
                        if (SysPm.QuestTitleConnect() != SysPm.NowIF)
                        {
                            SysPm.bConnected = true;
                            SysPm.UI4Connect(true);
                            SysPm.log.WriteLine(string.Format("E,{0} Title change connected in Keep Alive.", str_ComIF));
                        }
                    }
                }

                int countDown = 10;
                int i_1delay = i_keepAlive_delay / countDown;
                // Normally the loop waits all ten slices, 1000 ms at the default. After a failure
                // it waits only five, half the period, so the confirming check comes sooner. A
                // cleared enable flag ends the wait at once.
                while (countDown > (retryCount > 0 ? 5 : 0))
                {
                    if (!b_EnableKeepAlive)
                    {
                        break;
                    }
                    if (b_alive_handshake)
                    {
                        b_alive_handshake = false;
                    }
                    await Task.Delay(i_1delay);
                    countDown--;
                }
                // When the monitor is still enabled and no reboot is pending, the loop repeats. If
                // it was disabled, or after a reboot has been handled, execution reaches the break
                // and the monitor ends.
                if (b_EnableKeepAlive)
                {
                    if (bRebootReqest)
                    {
                        bRebootReqest = false;
                        if (bRebootReconnect)
                        {
                            cMessageBox.Show2("接続中です...", "通知", cMessageBoxButton.None, 1);
                        }
                        // Resets the device. With reconnect enabled, it marks the device as
                        // rebooting for 3 s and then makes up to 30 open attempts 500 ms apart.
                        await SysPm.Comm_Reset();
                        SysPm.log.WriteLine(string.Format("E,{0} Reboot.", str_ComIF));
                        if (bRebootReconnect)
                        {
                            SysPm.SetDeviceRebooting(true);
                            await Task.Delay(3000);
                            SysPm.SetDeviceRebooting(false);
                            bool bOpenRebooin = false;
                            for (int ii = 0; ii < 30; ii++)
                            {
                                bOpenRebooin = await Comm_Open_Contoroller();
                                if (bOpenRebooin)
                                {
                                    break;
                                }
                                await Task.Delay(500);
                                SysPm.log.WriteLine(string.Format("E,{0} connecting...", str_ComIF));
                            }
                            cMessageBox.Close();
                            if (bOpenRebooin)
                            {
                                cMessageBox.Show("本体と接続しました。");
                            }
                            else
                            {
                                cMessageBox.Show(SysPm.GetMsgNotConnected(), Properties.Resources.Error);
                            }
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }
            SysPm.log.WriteLine(string.Format("E,{0} Stop Keep Alive.", str_ComIF));
            if (b_EnableKeepAlive)
            {
                IS_Comm_Opened();
            }
            // Lowering the count lets a later Com_KeepAlive call start a new monitor.
            keepAliveTaskCount--;
            SysPm.UI4Disconnect();
        }
        /// <summary>
        /// Sends one keep-alive frame and returns the reply text only when its "PC" checksum is
        /// valid, or "" otherwise.
        /// </summary>
        private static async Task<string> Com_KeepAlive_Sub(byte[] SendKeepAlive)
        {
            string RetString = "";

            // The wait is 600 ms on USB and fast serial links, 1000 ms at 9600 or 19200 baud, and
            // 1500 ms on TCP. None of these equals 3000, so Comm_Access_Contoroller's 10 s TCP
            // override never applies.
            int i_Confirmkeepalive = 600;
            if (SysPm.NowIF == EmConnect.IPv4 || SysPm.NowIF == EmConnect.IPv6)
            {
                i_Confirmkeepalive = 1500;
            }
            else if (SysPm.NowIF == EmConnect.RS232C || SysPm.NowIF == EmConnect.RS422)
            {
                // 接続中のリンクの通信速度で判定する
                EmBaudRate linkRate = (SysPm.NowIF == EmConnect.RS422) ? SysPm.ap.BaudRate422 : SysPm.ap.BaudRate232c;
                if ((linkRate == EmBaudRate.BaudRate9600)
                || (linkRate == EmBaudRate.BaudRate19200))
                {
                    i_Confirmkeepalive = 1000;
                }
            }
            byte[] receive = await Comm_Access_Contoroller(SendKeepAlive, i_Confirmkeepalive);
            if (receive != null)
            {
                if (InternalCommResponseCheck(receive))
                {
                    RetString = Encoding.GetEncoding("shift_jis").GetString(receive);
                }
                else
                {
                    RetString = "";
                }
            }
            return RetString;
        }
        /// <summary>
        /// Completes a "PC" frame in place. It writes the station digit at index 6 when one is set,
        /// the length (size minus 3) as four hex digits at 2 to 5, and the checksum as four hex
        /// digits just before the final byte. The frame must be exactly i_DataSize bytes and end in
        /// CR.
        /// </summary>
        public static void Comm_InternalCommandSet(byte[] InputString, int i_DataSize)
        {
            if (Convert.ToChar(InputString[0]).ToString() + Convert.ToChar(InputString[1]).ToString() != "PC")
            {
                return;
            }
            if (i_Com_StationNum != 0)
            {
                string str_Station = i_Com_StationNum.ToString("X");
                InputString[6] = Convert.ToByte(str_Station[0]);
            }
            // For a 16-byte frame the length is 13, written as "000D".
            int i_DataSizeSub3 = i_DataSize - 3;
            string str_ByteSize = string.Format("{0:X}", i_DataSizeSub3);
            str_ByteSize = str_ByteSize.PadLeft(4, '0');// i.e 00CC
            var byteByteSize = Encoding.GetEncoding("shift_jis").GetBytes(str_ByteSize);
            InputString[2] = byteByteSize[0];
            InputString[3] = byteByteSize[1];
            InputString[4] = byteByteSize[2];
            InputString[5] = byteByteSize[3];
            // The checksum covers the length field and the station digit, so both are written
            // before it is computed.
            int ii = Com_Calc_CheckSum_For_InternalCommand(InputString, i_DataSize);
            string str_CheckSum = string.Format("{0:X}", ii);
            str_CheckSum = str_CheckSum.PadLeft(4, '0');
            var byteCheckSum = Encoding.GetEncoding("shift_jis").GetBytes(str_CheckSum);
            InputString[i_DataSize - 5] = byteCheckSum[0];
            InputString[i_DataSize - 4] = byteCheckSum[1];
            InputString[i_DataSize - 3] = byteCheckSum[2];
            InputString[i_DataSize - 2] = byteCheckSum[3];
        }
        /// <summary>
        /// Adds bytes 2 to size-6, from just after "PC" up to the checksum field, and keeps the low
        /// 16 bits.
        /// </summary>
        private static int Com_Calc_CheckSum_For_InternalCommand(byte[] str_CheckSumSorce, int i_DataSize)
        {
            int intCheckSum = 0;//チェックサム初期化
            for (int byt_LoopCount = 2; byt_LoopCount < (i_DataSize - 5); byt_LoopCount++)
            {
                intCheckSum += str_CheckSumSorce[byt_LoopCount];
            }
            intCheckSum = intCheckSum & 0xFFFF;
            return intCheckSum;
        }
        /// <summary>
        /// Treats startIndex and endIndex as 1-based and inclusive, adds those characters, and
        /// returns the two's complement of the low byte as two hex digits. For "::00070" with (3,
        /// 7), the sum is 247 and the result is "09", so sum plus check is 256.
        /// </summary>
        public static string CalculateSumCheck(string input, int startIndex, int endIndex)
        {
            // Rejects a null or empty input, a negative start, an end past the string and a start
            // after the end.
            if (string.IsNullOrEmpty(input) || startIndex < 0 || endIndex > input.Length || startIndex > endIndex)
            {
                throw new ArgumentException("Invalid input parameters");
            }
            int iSum = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                iSum += input[i - 1];
            }
            byte bSumCheck = (byte)(~(iSum & 0xff) + 1);
            return bSumCheck.ToString("X2");
        }
        /// <summary>
        /// Checks a "PC" reply against its own header. The length L must be positive, bytes 2 to
        /// L-3 are added and the low 16 bits are compared with the hex digits at L-2 to L+1. For
        /// "PC000D0SCHK022D\r", L is 13, bytes 2 to 10 sum to 0x022D and the check passes.
        /// </summary>
        private static bool InternalCommResponseCheck(byte[] InputString)
        {
            bool b_ret = false;
            if (InputString.Length < 2)
            {
                return b_ret;
            }
            if (Convert.ToChar(InputString[0]).ToString() + Convert.ToChar(InputString[1]).ToString() != "PC")
            {
                return b_ret;
            }
            int intCount = Convert.ToInt32(Convert.ToChar(InputString[2]).ToString() + Convert.ToChar(InputString[3]).ToString()
                + Convert.ToChar(InputString[4]).ToString() + Convert.ToChar(InputString[5]).ToString(), 16);
            if (intCount <= 0)
            {
                return b_ret;
            }
            // L+1 is the index of the last checksum digit, because the frame is L+3 bytes long and
            // ends with four digits and a CR.
            intCount++;
            int intCheckSum = 0;
            for (int byt_LoopCount = 0; byt_LoopCount < (intCount - 5); byt_LoopCount++)
            {
                intCheckSum = intCheckSum + InputString[2 + byt_LoopCount];
            }
            intCheckSum = intCheckSum & 0xFFFF;
            int i_ReceiveCheck = Convert.ToInt32(Convert.ToChar(InputString[intCount - 3]).ToString() + Convert.ToChar(InputString[intCount - 2]).ToString()
                + Convert.ToChar(InputString[intCount - 1]).ToString() + Convert.ToChar(InputString[intCount]).ToString(), 16);
            if (intCheckSum != i_ReceiveCheck)
            {
                return b_ret;
            }
            b_ret = true;
            return b_ret;
        }
        /// <summary>
        /// Checks a "::" reply. It adds the bytes from index 2 to four before the first CR and
        /// compares the two's complement low byte with the two hex digits just before the CR.
        /// Without a CR, the array length takes its place. For example, "::0007009\r" sums to 247
        /// and the check "09" matches.
        /// </summary>
        private static bool CommSumCheck(byte[] InputString)
        {
            bool b_ret = false;
            if (Convert.ToChar(InputString[0]).ToString() + Convert.ToChar(InputString[1]).ToString() != "::")
            {
                return b_ret;
            }
            int intCount = 0;
            foreach (byte bDigit in InputString)
            {
                intCount++;
                if (bDigit == 0x0d)
                {
                    break;
                }
            }
            int iSumcheck = 0;
            for (int i = 0; i < intCount - 5; i++)
            {
                iSumcheck += InputString[i + 2];
            }
            iSumcheck = (byte)(~(iSumcheck & 0xff) + 1);
            if (Convert.ToInt32(Convert.ToChar(InputString[intCount - 3]).ToString() + Convert.ToChar(InputString[intCount - 2]).ToString(), 16) != iSumcheck)
            {
                return b_ret;
            }
            b_ret = true;
            return b_ret;
        }
        /// <summary>
        /// Maps a two-character hex error code to its localized message, and returns "" for any
        /// code not listed.
        /// </summary>
        public static string ErrCode2ErrString(string str_ErrCode)
        {
            string str_Err = "";
            switch (str_ErrCode)
            {
                case "10":
                    str_Err = Properties.Resources.CommRessNG_No10;
                    break;
                case "11":
                    str_Err = Properties.Resources.CommRessNG_No11;
                    break;
                case "12":
                    str_Err = Properties.Resources.CommRessNG_No12;
                    break;
                case "13":
                    str_Err = Properties.Resources.CommRessNG_No13;
                    break;
                case "14":
                    str_Err = Properties.Resources.CommRessNG_No14;
                    break;
                case "15":
                    str_Err = Properties.Resources.CommRessNG_No15;
                    break;
                case "16":
                    str_Err = Properties.Resources.CommRessNG_No16;
                    break;
                case "17":
                    str_Err = Properties.Resources.CommRessNG_No17;
                    break;
                case "18":
                    str_Err = Properties.Resources.CommRessNG_No18;
                    break;
                case "19":
                    str_Err = Properties.Resources.CommRessNG_No19;
                    break;
                case "1A":
                    str_Err = Properties.Resources.CommRessNG_No1A;
                    break;
                case "1B":
                    str_Err = Properties.Resources.CommRessNG_No1B;
                    break;
                case "1C":
                    str_Err = Properties.Resources.CommRessNG_No1C;
                    break;
                case "1D":
                    str_Err = Properties.Resources.CommRessNG_No1D;
                    break;
                case "1E":
                    str_Err = Properties.Resources.CommRessNG_No1E;
                    break;
                case "1F":
                    str_Err = Properties.Resources.CommRessNG_No1F;
                    break;
                case "20":
                    str_Err = Properties.Resources.CommRessNG_No20;
                    break;
                case "21":
                    str_Err = Properties.Resources.CommRessNG_No21;
                    break;
                case "23":
                    str_Err = Properties.Resources.CommRessNG_No23;
                    break;
                case "24":
                    str_Err = Properties.Resources.CommRessNG_No24;
                    break;
                case "25":
                    str_Err = Properties.Resources.CommRessNG_No25;
                    break;
                case "26":
                    str_Err = Properties.Resources.CommRessNG_No26;
                    break;
                case "27":
                    str_Err = Properties.Resources.CommRessNG_No27;
                    break;
                case "2A":
                    str_Err = Properties.Resources.CommRessNG_No2A;
                    break;
                case "30":
                    str_Err = Properties.Resources.CommRessNG_No30;
                    break;
                case "31":
                    str_Err = Properties.Resources.CommRessNG_No31;
                    break;
                case "34":
                    str_Err = Properties.Resources.CommRessNG_No34;
                    break;
                case "35":
                    str_Err = Properties.Resources.CommRessNG_No35;
                    break;
                case "36":
                    str_Err = Properties.Resources.CommRessNG_No36;
                    break;
                case "37":
                    str_Err = Properties.Resources.CommRessNG_No37;
                    break;
                case "3A":
                    str_Err = Properties.Resources.CommRessNG_No3A;
                    break;
                case "3B":
                    str_Err = Properties.Resources.CommRessNG_No3B;
                    break;
                case "40":
                    str_Err = Properties.Resources.CommRessNG_No40;
                    break;
                case "41":
                    str_Err = Properties.Resources.CommRessNG_No41;
                    break;
                case "42":
                    str_Err = Properties.Resources.CommRessNG_No42;
                    break;
                case "43":
                    str_Err = Properties.Resources.CommRessNG_No43;
                    break;
                case "44":
                    str_Err = Properties.Resources.CommRessNG_No44;
                    break;
                case "45":
                    str_Err = Properties.Resources.CommRessNG_No45;
                    break;
                case "46":
                    str_Err = Properties.Resources.CommRessNG_No46;
                    break;
                case "47":
                    str_Err = Properties.Resources.CommRessNG_No47;
                    break;
                case "48":
                    str_Err = Properties.Resources.CommRessNG_No48;
                    break;
                case "49":
                    str_Err = Properties.Resources.CommRessNG_No49;
                    break;
                case "4A":
                    str_Err = Properties.Resources.CommRessNG_No4A;
                    break;
                case "4B":
                    str_Err = Properties.Resources.CommRessNG_No4B;
                    break;
                case "4C":
                    str_Err = Properties.Resources.CommRessNG_No4C;
                    break;
                case "4D":
                    str_Err = Properties.Resources.CommRessNG_No4D;
                    break;
                case "4E":
                    str_Err = Properties.Resources.CommRessNG_No4E;
                    break;
                case "4F":
                    str_Err = Properties.Resources.CommRessNG_No4F;
                    break;
                case "50":
                    str_Err = Properties.Resources.CommRessNG_No50;
                    break;
                case "55":
                    str_Err = Properties.Resources.CommRessNG_No55;
                    break;
                case "56":
                    str_Err = Properties.Resources.CommRessNG_No56;
                    break;
                case "58":
                    str_Err = Properties.Resources.CommRessNG_No58;
                    break;
                case "5D":
                    str_Err = Properties.Resources.CommRessNG_No5D;
                    break;
                case "5E":
                    str_Err = Properties.Resources.CommRessNG_No5E;
                    break;
                case "60":
                    str_Err = Properties.Resources.CommRessNG_No60;
                    break;
                case "61":
                    str_Err = Properties.Resources.CommRessNG_No61;
                    break;
                case "62":
                    str_Err = Properties.Resources.CommRessNG_No62;
                    break;
                case "63":
                    str_Err = Properties.Resources.CommRessNG_No63;
                    break;
                case "64":
                    str_Err = Properties.Resources.CommRessNG_No64;
                    break;
                case "65":
                    str_Err = Properties.Resources.CommRessNG_No65;
                    break;
                case "66":
                    str_Err = Properties.Resources.CommRessNG_No66;
                    break;
                case "67":
                    str_Err = Properties.Resources.CommRessNG_No67;
                    break;
                case "68":
                    str_Err = Properties.Resources.CommRessNG_No68;
                    break;
                case "69":
                    str_Err = Properties.Resources.CommRessNG_No69;
                    break;
                case "70":
                    str_Err = Properties.Resources.CommRessNG_No70;
                    break;
                case "72":
                    str_Err = Properties.Resources.CommRessNG_No72;
                    break;
                case "73":
                    str_Err = Properties.Resources.CommRessNG_No73;
                    break;
                case "74":
                    str_Err = Properties.Resources.CommRessNG_No74;
                    break;
            }
            return str_Err;
        }
        /// <summary>
        /// These getters expose the failure flags left by the last Comm_Open_Contoroller call.
        /// </summary>
        public static bool Com_Get_EtherCompatiFlg()
        {
            return bEtherCompati;
        }
        public static bool Com_Get_SerialCompatiNgFlg()
        {
            return bSerialCompatiNg;
        }
        public static bool Com_Get_StatusNgFlg()
        {
            return bStatusNg;
        }

        /// <summary>
        /// Shared by every RecieveWait caller, so all waiters together yield about once every 600
        /// ms rather than each on its own schedule.
        /// </summary>
        private static DateTime currentTime;
        private static DateTime lastCheckedTime = DateTime.Now;
        /// <summary>
        /// Last accepted password without its CR, reused on reconnect. It is cleared when a
        /// password is rejected or the device asks for none.
        /// </summary>
        public static string passwordBuff = "";
        /// <summary>
        /// Reset at the start of every open and set only when the user cancels the password dialog.
        /// </summary>
        public static bool bPasswordCanceled = false;

        public static readonly object lockObject = new object();
        private static int currentWaitingTasks = 0;
        /// <summary>
        /// Com_KeepAlive starts a monitor only while this is zero, raises it when it starts and
        /// lowers it when it ends.
        /// </summary>
        private static int keepAliveTaskCount = 0;

        /// <summary>
        /// Set by Comm_Access_Contoroller_Error, and cleared by the keep-alive loop once it has
        /// counted the error and by InitializeKeepAliveFlg.
        /// </summary>
        private static bool bCommErrOccurred = false;
    }
}
