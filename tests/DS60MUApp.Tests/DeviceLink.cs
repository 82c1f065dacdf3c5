/*
 * Puts the static Communication class and SysPm into a connected IPv4 state against a
 * StandInServer running in the same process. Open first closes any earlier link and starts a
 * server. It then connects a loopback socket and sets Communication's private client, semaphore
 * and receive thread through reflection. Last, it gives SysPm fresh AppInfo objects. Close
 * disposes the server before closing the communication side. Test classes open the link in their
 * constructor or test and close it in Dispose. This state is static, and the assembly turns off
 * parallel test runs.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using DeviceStandIn;
using DS60MUComm;

namespace DS60MUApp.Tests
{
    /// <summary>
    /// Joins the tool's Communication to an in-process stand-in over TCP, as Comm_Open_Ether does
    /// after its connect (Comm_Open_Contoroller itself names MainWindow and can't run here).
    /// </summary>
    internal static class DeviceLink
    {
        internal static StandInServer Server;

        internal static StandInServer Open(string password = null)
        {
            Close();
            // The socket below connects to Server.Port, not to the 0 given here.
            Server = new StandInServer(0, password);
            Server.Start();
            var sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sock.Connect(IPAddress.Loopback, Server.Port);
            sock.NoDelay = true;
            // Blocking receives on this socket give up after 1200 milliseconds.
            sock.ReceiveTimeout = 1200;

            var t = typeof(Communication);
            const BindingFlags priv = BindingFlags.NonPublic | BindingFlags.Static;
            t.GetField("client", priv).SetValue(null, sock);
            // A new single-slot semaphore means each link starts with its slot free, whatever an
            // earlier link left held.
            t.GetField("semaphoreCom", priv).SetValue(null, new SemaphoreSlim(1, 1));
            t.GetMethod("StartReceiveThread_Ether", priv).Invoke(null, null);

            Communication.i_Com_StationNum = 0;
            // NowIF is set to IPv4; the no-reply test in LinkTests relies on this for its
            // ten-second wait.
            SysPm.NowIF = EmConnect.IPv4;
            SysPm.bOpened = true;
            SysPm.bConnected = true;
            SysPm.bDmyEnable = false;
            // ap, rap, orig and bkap are all replaced, so no values carry over from the previous
            // test.
            SysPm.ap = new AppInfo { IPv4Address = "127.0.0.1" };
            SysPm.rap = new AppInfo();
            SysPm.orig = new AppInfo();
            SysPm.bkap = new AppInfo();
            return Server;
        }

        internal static void Close()
        {
            if (Server == null) return;
            Server.Dispose();       // 先に切ると受信スレッドがすぐ止まる
            Communication.Comm_Close_Contoroller();
            Server = null;
        }
    }
}
