// Stand-in for a ULogger device: the start of the exe.
using System;
using System.Threading;

namespace DeviceStandIn
{
    public static class Program
    {
        /// <summary>
        /// DeviceStandIn.exe port serialNumber [username password]: a ULogger on TCP and UDP on
        /// 127.0.0.1:port that asks for a login when credentials are given. Runs until stopped.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 4 || !int.TryParse(args[0], out int port) || !int.TryParse(args[1], out int serialNumber))
            {
                Console.Error.WriteLine("usage: DeviceStandIn.exe port serialNumber [username password]");
                return 2;
            }

            var device = new ULoggerDevice(serialNumber, args.Length == 4 ? args[2] : null, args.Length == 4 ? args[3] : null);
            using (var listener = new StandInListener(device, port))
            {
                Console.WriteLine($"ULogger stand-in, serial number {serialNumber}, on TCP and UDP 127.0.0.1:{listener.Port}{(device.Password != null ? ", login required" : "")}");
                Thread.Sleep(Timeout.Infinite);
            }

            return 0;
        }
    }
}
