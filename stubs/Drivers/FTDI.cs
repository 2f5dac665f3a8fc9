// Stand-in for the FTDI D2XX driver wrapper: no FTDI adapter or driver exists here. It carries the
// bytes over TCP to the device stand-in that MELVITIA_FTDI_DEVICES names for the serial number.
using System;
using System.Net.Sockets;
using System.Threading;

namespace Melvitia.CommunicationLibraryCommon.ExternalLibrary
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
        }

        private TcpClient client;
        private NetworkStream stream;
        private uint readTimeout;

        /// <summary>
        /// The serial numbers of the adapters that are plugged: those configured whose stand-in answers.
        /// </summary>
        public static string[] GetDeviceSerialNumbers()
        {
            return StandInAddressBook.Answering(StandInAddressBook.FtdiVariable).ToArray();
        }

        public bool IsOpen
        {
            get { return client != null; }
        }

        public FT_STATUS OpenBySerialNumber(string serialNumber)
        {
            if (IsOpen)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }

            string address = StandInAddressBook.Find(StandInAddressBook.FtdiVariable, serialNumber);
            if (address == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            }

            try
            {
                client = StandInAddressBook.Connect(address, 2000);
                stream = client.GetStream();
                return FT_STATUS.FT_OK;
            }
            catch (Exception)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
        }

        /// <summary>
        /// The stand-in carries bytes whatever the rate; only 0 is refused.
        /// </summary>
        public FT_STATUS SetBaudRate(uint baudRate)
        {
            return baudRate == 0 ? FT_STATUS.FT_INVALID_BAUD_RATE : FT_STATUS.FT_OK;
        }

        public FT_STATUS SetTimeouts(uint readTimeoutMs, uint writeTimeoutMs)
        {
            if (!IsOpen)
            {
                return FT_STATUS.FT_INVALID_HANDLE;
            }

            readTimeout = readTimeoutMs;
            client.SendTimeout = (int)writeTimeoutMs;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            if (!IsOpen)
            {
                return FT_STATUS.FT_INVALID_HANDLE;
            }

            client.Close();
            client = null;
            stream = null;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Write(byte[] data, int count, ref uint written)
        {
            if (!IsOpen)
            {
                return FT_STATUS.FT_INVALID_HANDLE;
            }

            try
            {
                stream.Write(data, 0, count);
                written = (uint)count;
                return FT_STATUS.FT_OK;
            }
            catch (Exception)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
        }

        /// <summary>
        /// Reads up to count bytes into data from index 0, waiting at most the read timeout for the
        /// first; read is 0 when none came.
        /// </summary>
        public FT_STATUS Read(byte[] data, uint count, ref uint read)
        {
            if (!IsOpen)
            {
                return FT_STATUS.FT_INVALID_HANDLE;
            }

            try
            {
                int start = Environment.TickCount;
                while (client.Available == 0 && Environment.TickCount - start < readTimeout)
                {
                    Thread.Sleep(1);
                }

                read = client.Available == 0 ? 0 : (uint)stream.Read(data, 0, (int)Math.Min(count, (uint)client.Available));
                return FT_STATUS.FT_OK;
            }
            catch (Exception)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
        }
    }
}
