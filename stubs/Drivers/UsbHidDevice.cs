// Stand-in for the UsbHid library: no USB HID device or driver exists here. It carries the bytes
// over TCP to the device stand-in that MELVITIA_USBHID_DEVICES names for vendor id, product id and
// serial number, and hands received bytes on as HID input reports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Melvitia.CommunicationLibraryCommon.ExternalLibrary;
using UsbHid.USB.Classes.Messaging;

namespace UsbHid
{
    public class UsbHidDevice : IDisposable
    {
        /// <summary>
        /// An input report: byte 0 report id, byte 1 payload length, payload from byte 2.
        /// </summary>
        public delegate void DataReceivedDelegate(byte[] data);

        public event DataReceivedDelegate DataReceived;

        private const int ReportSize = 64;

        private readonly string key;
        private TcpClient client;
        private Thread reader;

        public UsbHidDevice(int vendorId, int productId, string serialNumber)
        {
            VendorId = vendorId;
            ProductId = productId;
            SerialNumber = serialNumber;
            key = string.Format("{0:X4}:{1:X4}:{2}", vendorId, productId, serialNumber);
        }

        public int VendorId { get; private set; }
        public int ProductId { get; private set; }
        public string SerialNumber { get; private set; }

        /// <summary>
        /// The devices that are plugged: those configured whose stand-in answers.
        /// </summary>
        public static List<UsbHidDevice> FindDevices()
        {
            var devices = new List<UsbHidDevice>();
            foreach (string found in StandInAddressBook.Answering(StandInAddressBook.UsbHidVariable))
            {
                string[] parts = found.Split(new[] { ':' }, 3);
                devices.Add(new UsbHidDevice(Convert.ToInt32(parts[0], 16), Convert.ToInt32(parts[1], 16), parts[2]));
            }

            return devices;
        }

        public void Connect()
        {
            string address = StandInAddressBook.Find(StandInAddressBook.UsbHidVariable, key);
            if (address == null)
            {
                throw new IOException("USB HID device " + key + " not found.");
            }

            client = StandInAddressBook.Connect(address, 2000);
            NetworkStream stream = client.GetStream();
            reader = new Thread(() => ReadReports(stream)) { IsBackground = true, Name = "UsbHid " + key };
            reader.Start();
        }

        private void ReadReports(NetworkStream stream)
        {
            byte[] report = new byte[ReportSize];
            try
            {
                int count;
                while ((count = stream.Read(report, 2, ReportSize - 2)) > 0)
                {
                    report[1] = (byte)count;
                    DataReceived?.Invoke((byte[])report.Clone());
                }
            }
            catch (Exception)
            {
                // The link was closed.
            }
        }

        /// <summary>
        /// Blocks until the whole message is sent.
        /// </summary>
        public void SendMessage(CommandMessage message)
        {
            if (client == null)
            {
                throw new IOException("USB HID device " + key + " is not connected.");
            }

            client.GetStream().Write(message.Payload, 0, message.Payload.Length);
        }

        public void Disconnect()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}

namespace UsbHid.USB.Classes.Messaging
{
    /// <summary>
    /// Bytes to send to the device.
    /// </summary>
    public class CommandMessage
    {
        public CommandMessage(byte[] payload)
        {
            Payload = payload;
        }

        public byte[] Payload { get; private set; }
    }
}
