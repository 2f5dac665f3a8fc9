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
        /// The entries of the variable as (key, "host:port").
        /// </summary>
        private static IEnumerable<(string Key, string Address)> Entries(string variable)
        {
            foreach (string entry in (Environment.GetEnvironmentVariable(variable) ?? "").Split(';'))
            {
                int eq = entry.LastIndexOf('=');
                if (eq > 0)
                {
                    yield return (entry.Substring(0, eq).Trim(), entry.Substring(eq + 1).Trim());
                }
            }
        }

        /// <summary>
        /// The host and port configured for the key, or null.
        /// </summary>
        public static string Find(string variable, string key)
        {
            foreach (var entry in Entries(variable))
            {
                if (string.Equals(entry.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    return entry.Address;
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
            foreach (var entry in Entries(variable))
            {
                try
                {
                    Connect(entry.Address, 500).Close();
                    keys.Add(entry.Key);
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

            try
            {
                client.EndConnect(result);
            }
            catch
            {
                client.Close();
                throw;
            }

            client.NoDelay = true;
            return client;
        }
    }
}
