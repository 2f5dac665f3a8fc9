/*
 * Talks to a USB HID device and turns its asynchronous reports into the read and write calls of
 * the Communication base class. Incoming reports arrive through the device's DataReceived event,
 * and their payload is appended to a MemoryStream. InternalRead consumes that stream from a
 * separate read position, and bufferLocker guards both sides because the event and the reads can
 * run on different threads. Every open and every write clears the buffer first, so a read returns
 * only data received after the last send. Flush clears the buffer on demand.
 */
using System;
using System.IO;
using System.Threading;

using UsbHid;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.DevComm;
using UsbHid.USB.Classes.Messaging;
using Melvitia.CommunicationLibrary;
using System.IO.Ports;

namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
    public class CommunicationUsbHid : Communication
    {
        private UsbHidDevice usbHidDevice;
        private bool isOpen;

        private MemoryStream buffer;
        /// <summary>
        /// These hold the next unread byte and the next append position in buffer. Both go back to
        /// 0 whenever initBuffer replaces the stream.
        /// </summary>
        private long readPosition;
        private long writePosition;
        private object bufferLocker;

        public ConnectionIdentUsbHid ConnIdentUsbHID { get { return (ConnectionIdentUsbHid)this.currentConnIdent; } }

        public CommunicationUsbHid(PhysicalLayerTimeouts timeouts)
            : base(timeouts)
        {
            isOpen = false;
            bufferLocker = new Object();
        }

        private void initBuffer()
        {
            if (buffer != null)
            {
                buffer.Dispose();
            }

            buffer = new MemoryStream();

            readPosition = 0;
            writePosition = 0;
        }

        public override int ReadBufferSize
        {
            get 
            {
                // Reports how many received bytes have not been read yet, not a fixed size. buffer
                // stays null until the first open, write or Flush.
                return (int) (buffer.Length - this.readPosition); 
            }
        }

        #region Communication

        protected override bool InternalIsOpen()
        {
            return isOpen;
        }

        protected override void InternalOpen()
        {
            lock (bufferLocker)
            {
                initBuffer();
            }

            usbHidDevice = new UsbHidDevice((int)ConnIdentUsbHID.VendorIdInt, (int)ConnIdentUsbHID.ProductIdInt, ConnIdentUsbHID.SerialNumber);
            // The handler is attached before Connect, so a report that arrives right after the
            // connection is not lost.
            usbHidDevice.DataReceived += new UsbHidDevice.DataReceivedDelegate(usbHidDevice_DataReceived);

            try
            {
                usbHidDevice.Connect();
            }
            catch
            {
                // On a failed connect the device object is disposed and isOpen stays false, so the
                // retry loop of the base Open starts again from a new device.
                usbHidDevice.Dispose();
                throw;
            }

            isOpen = true;
        }

        void usbHidDevice_DataReceived(byte[] data)
        {
            // The second byte of each report holds the payload length, and the payload starts at
            // the third byte. Example: a report {r, 3, a, b, c, ...} appends a, b and c and moves
            // writePosition forward by 3.
            int dataCount = data[1];

            byte[] arr = new byte[dataCount];

            Array.Copy(data, 2, arr, 0, dataCount);

            lock (bufferLocker)
            {
                buffer.Position = writePosition;
                buffer.Write(arr, 0, arr.Length);
                this.writePosition = buffer.Position;
            }
        }

        protected override void InternalClose()
        {
            isOpen = false;
            usbHidDevice.Disconnect();
            usbHidDevice.Dispose();
        }

        /// <summary>
        /// Blokuje až do odešlání poslední zprávy (dat).
        /// </summary>
        protected override void InternalWrite(byte[] aBuffer, int offset, int count)
        {
            if (aBuffer.Length < count + offset)
            {
                throw new ArgumentException();
            }

            lock (bufferLocker)
            {
                // Clearing the buffer under the same lock as the send drops unread replies from
                // earlier exchanges, so the next read sees only data received after this message.
                initBuffer();

                byte[] dataBuff = new byte[count];
                Array.Copy(aBuffer, offset, dataBuff, 0, count);

                usbHidDevice.SendMessage(new CommandMessage(dataBuff));
            }

            // A short fixed pause follows each send.
            Thread.Sleep(5);
        }

        protected override int InternalRead(byte[] aBuffer, int offset, int count)
        {
            if (aBuffer.Length < count + offset)
            {
                throw new ArgumentException();
            }

            int recCount = 0;

            lock (bufferLocker)
            {
                buffer.Position = readPosition;

                long bytesAvai = buffer.Length - buffer.Position;

                // Takes at most count bytes, or fewer when less has arrived. Example: with a
                // length of 10, readPosition 4 and count 8, the read returns 6 bytes and
                // readPosition becomes 10.
                if (bytesAvai >= count)
                {
                    recCount = count;
                }
                else
                {
                    recCount = (int)bytesAvai;
                }

                buffer.Read(aBuffer, offset, recCount);
                this.readPosition = buffer.Position;
            }

            return recCount;
        }

        #endregion

        /// <summary>
        /// Vyprazdni prijatý buffer
        /// </summary>
        public void Flush()
        {
            lock (bufferLocker)
            {
                initBuffer();
            }
        }

        protected override Type GetConnectionIdentType()
        {
            return typeof(ConnectionIdentUsbHid);
        }

        /// <summary>
        /// Unlike the other transports, this does not call IsOpen, so it works even if parameters
        /// were never set; it disposes the device without calling Disconnect.
        /// </summary>
        public override void Dispose()
        {
            isOpen = false;

            if (usbHidDevice != null)
            {
                usbHidDevice.Dispose();
            }

            if (buffer != null)
            {
                buffer.Dispose();
            }
        }
    }
}
