// Stand-in for a ULogger device: the start of the exe.
using System;
using System.Linq;
using System.Net;
using System.Threading;

namespace DeviceStandIn
{
    public static class Program
    {
        /// <summary>
        /// DeviceStandIn.exe port serialNumber [username password] [xport=ADDRESS:PORT]: a ULogger on
        /// TCP and UDP on 127.0.0.1:port that asks for a login when credentials are given; with xport=
        /// it answers the Ethernet search datagram sent to ADDRESS:PORT as an XPort module. Runs until
        /// stopped.
        /// </summary>
        public static int Main(string[] args)
        {
            IPEndPoint search = null;
            if (args.Length > 0 && args[args.Length - 1].StartsWith("xport="))
            {
                string[] parts = args[args.Length - 1].Substring(6).Split(':');
                search = new IPEndPoint(IPAddress.Parse(parts[0]), int.Parse(parts[1]));
                args = args.Take(args.Length - 1).ToArray();
            }

            if (args.Length != 2 && args.Length != 4 || !int.TryParse(args[0], out int port) || !int.TryParse(args[1], out int serialNumber))
            {
                Console.Error.WriteLine("usage: DeviceStandIn.exe port serialNumber [username password] [xport=ADDRESS:PORT]");
                return 2;
            }

            var device = new ULoggerDevice(serialNumber, args.Length == 4 ? args[2] : null, args.Length == 4 ? args[3] : null);
            using (var listener = new StandInListener(device, port, search))
            {
                Console.WriteLine($"ULogger stand-in, serial number {serialNumber}, on TCP and UDP 127.0.0.1:{listener.Port}{(device.Password != null ? ", login required" : "")}{(search != null ? ", XPort search on " + search : "")}");
                Thread.Sleep(Timeout.Infinite);
            }

            return 0;
        }
    }
}
