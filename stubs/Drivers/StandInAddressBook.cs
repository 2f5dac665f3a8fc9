// Stand-in support: where the driver stand-ins find the device stand-in of a serial number.
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Melvitia.CommunicationLibraryCommon.ExternalLibrary
{
    /// <summary>
    /// Reads the devices that a driver stand-in knows from an environment variable, read at each
    /// use: entries "SERIAL=HOST:PORT" separated by ';' (MELVITIA_FTDI_DEVICES), or
    /// "VID:PID:SERIAL=HOST:PORT" with hexadecimal ids (MELVITIA_USBHID_DEVICES).
    /// </summary>
    public static class StandInAddressBook
    {
        public const string FtdiVariable = "MELVITIA_FTDI_DEVICES";
        public const string UsbHidVariable = "MELVITIA_USBHID_DEVICES";

        /// <summary>
        /// The host and port configured for the key, or null.
        /// </summary>
        public static string Find(string variable, string key)
        {
            foreach (string entry in (Environment.GetEnvironmentVariable(variable) ?? "").Split(';'))
            {
                int eq = entry.LastIndexOf('=');
                if (eq > 0 && string.Equals(entry.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return entry.Substring(eq + 1).Trim();
                }
            }

            return null;
        }

        /// <summary>
        /// The keys of the configured devices whose stand-in answers: the device list of a driver
        /// stand-in.
        /// </summary>
        public static List<string> Answering(string variable)
        {
            var keys = new List<string>();
            foreach (string entry in (Environment.GetEnvironmentVariable(variable) ?? "").Split(';'))
            {
                int eq = entry.LastIndexOf('=');
                try
                {
                    if (eq > 0)
                    {
                        Connect(entry.Substring(eq + 1).Trim(), 500).Close();
                        keys.Add(entry.Substring(0, eq).Trim());
                    }
                }
                catch (Exception)
                {
                    // Not plugged: its stand-in does not answer.
                }
            }

            return keys;
        }

        /// <summary>
        /// Connects to "host:port" within timeoutMs; throws when nothing answers there.
        /// </summary>
        public static TcpClient Connect(string address, int timeoutMs)
        {
            int colon = address.LastIndexOf(':');
            var client = new TcpClient();
            IAsyncResult result = client.BeginConnect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)), null, null);

            if (!result.AsyncWaitHandle.WaitOne(timeoutMs))
            {
                client.Close();
                throw new TimeoutException("No device stand-in answers at " + address);
            }

            client.EndConnect(result);
            client.NoDelay = true;
            return client;
        }
    }
}
