// Stand-in for the RFID reader controller (a device we don't have): a small TCP server that
// speaks the controller's protocol as the tool's own code builds and parses it, so the tool and
// its tests can run without the hardware. Written from the tool's callers, not from any
// product documentation.
// Usage: dotnet run --project stubs/DeviceStandIn -- [port] [password]
using System;
using System.Threading;

namespace DeviceStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 2020;
            string password = args.Length > 1 ? args[1] : null;
            using var server = new StandInServer(port, password);
            server.Start();
            Console.WriteLine($"Device stand-in listening on 127.0.0.1:{server.Port}" + (server.IPv6 ? $" and [::1]:{server.Port}" : "") + (password != null ? " (password set)" : ""));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
