using System;
using System.Diagnostics;
using Melvitia.ServiceUtils;

namespace Melvitia.CommunicationLibrary
{
    /// <summary>
    /// Log of the communication library, written to the trace listeners. Thread-safe; never throws.
    /// </summary>
    public static class CommunicationLog
    {
        private static readonly object locker = new object();

        public static void Append(LogTypeEnum type, string message)
        {
            try
            {
                lock (locker)
                {
                    Trace.WriteLine(string.Format("{0:HH:mm:ss.fff} [{1}] {2}", DateTime.Now, type, message));
                }
            }
            catch
            {
                // Logging must never break communication.
            }
        }

        /// <summary>
        /// Appends the message followed by the data as hex.
        /// </summary>
        public static void AppendData(string message, byte[] data)
        {
            Append(LogTypeEnum.Info, message + ": " + (data != null ? BitConverter.ToString(data) : "NULL"));
        }
    }
}
