/*
 * Drives an FTDI device through the FTDI wrapper class, supplying the open, close, read and write
 * hooks that the Communication base class calls after its own parameter and argument checks. The
 * wrapper object is created lazily by InitFtdiIfNeeded, so every hook first makes sure it exists;
 * Dispose clears it and a later call builds a fresh one. The device is picked by the serial number
 * in the current ConnectionIdentFtdid2xx. Its baud rate is set on open and again whenever new
 * parameters are applied. Wrapper failures surface as plain exceptions that carry its status code.
 */
using System;
using System.Threading;

using Melvitia.CommunicationLibraryCommon.ExternalLibrary;

using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary;

namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
    public class CommunicationFTDID2xx : Communication
    {
        private FTDI ft;

        /// <summary>
        /// Creates the wrapper only on first use, so calls made before any open, or after Dispose
        /// cleared the field, still have an object to work on.
        /// </summary>
        private void InitFtdiIfNeeded()
        {
            if (ft == null)
            {
                ft = new FTDI();
            }    
        }

        public CommunicationFTDID2xx(PhysicalLayerTimeouts timeouts) : base(timeouts)
        {
        }

        #region Communication

        protected override bool InternalIsOpen()
        {
            this.InitFtdiIfNeeded();

            return ft.IsOpen;
        }

        protected override void InternalOpen()
        {
            this.InitFtdiIfNeeded();

            // The base Open may call InternalOpen several times, so a device that is already open
            // is left as it is instead of being opened again.
            if (this.IsOpen())
            {
                return;
            }

            // The cast cannot fail, because SetCommunicationParam only stores idents of the type
            // returned by GetConnectionIdentType.
            ConnectionIdentFtdid2xx connection = (ConnectionIdentFtdid2xx)base.currentConnIdent;

            FTDI.FT_STATUS ftStatus = ft.OpenBySerialNumber(connection.SerialNumber);

            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("FTDID2xx failed to open, internal status: " + ftStatus.ToString());
            }

            ft.SetBaudRate(connection.Baudrate);
            // These two timeouts are fixed values and are not taken from the timeouts object.
            ft.SetTimeouts(1, 3000);
        }

        protected override void InternalClose()
        {
            this.InitFtdiIfNeeded();

            // A positive WaitBeforeClose delays the close by that many milliseconds; zero or less
            // closes at once.
            if (this.timeouts.WaitBeforeClose > 0)
            {
                Thread.Sleep(timeouts.WaitBeforeClose);
            }

            FTDI.FT_STATUS ftStatus = ft.Close();

            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("FTDID2xx failed to close, internal status: " + ftStatus.ToString());
            }
        }

        protected override void InternalWrite(byte[] buffer, int offset, int count)
        {
            this.InitFtdiIfNeeded();

            byte[] buff;
            // With offset 0 the caller's array is passed as is and only its first count bytes are
            // written. Otherwise the slice is copied so the write starts at element zero. Example:
            // offset 2 and count 3 copy buffer[2..4] into a new 3-byte array.
            if (offset == 0)
            {
                buff = buffer;
            }
            else
            {
                buff = new byte[count];
                Array.Copy(buffer, offset, buff, 0, count);
            }

            uint written = 0;
            FTDI.FT_STATUS ftStatus;

            ftStatus = ft.Write(buff, count, ref written);

            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("Fail FTDID2xx written, internal status: " + ftStatus.ToString());
            }

            // A successful status with fewer bytes written than requested is still treated as a
            // failure.
            if (count != written)
            {
                throw new Exception("Not all bytes written.");
            }
        }

        protected override int InternalRead(byte[] buffer, int offset, int count)
        {
            this.InitFtdiIfNeeded();

            FTDI.FT_STATUS ftStatus;
            uint recCount = 0;

            // The read lands directly in the caller's array only when offset is 0. Otherwise it
            // goes into a temporary array of count bytes, and just recCount bytes are copied into
            // buffer starting at offset.
            if (offset == 0)
            {
                ftStatus = ft.Read(buffer, (uint)count, ref recCount);

                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    throw new Exception("Fail FTDID2xx read, internal status: " + ftStatus.ToString());
                }
            }
            else
            {
                byte[] outBuffer = new byte[count];

                ftStatus = ft.Read(outBuffer, (uint)count, ref recCount);

                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    throw new Exception("Fail FTDID2xx read, internal status: " + ftStatus.ToString());
                }

                Array.Copy(outBuffer, 0, buffer, offset, recCount);
            }

            return (int)recCount;
        }

        public override int ReadBufferSize
        {
            get { return 4096; }
        }

        public override void Dispose()
        {
            // IsOpen requires communication parameters to be set, so Dispose on an instance that
            // never received SetCommunicationParam throws InvalidOperationException.
            if (IsOpen())
            {
                Close();
            }

            ft = null;
        }

        /// <summary>
        /// Vrací typ  
        /// </summary>
        protected override Type GetConnectionIdentType()
        {
            return typeof(ConnectionIdentFtdid2xx);
        }

        protected override void CheckNewConnIdent(ConnectionIdent newConnIdent)
        {
            ConnectionIdentFtdid2xx ci = (ConnectionIdentFtdid2xx)newConnIdent;

            // Rejects a null or empty serial number or a zero baud rate, and reports each of these
            // as ArgumentNullException.
            if (ci.SerialNumber == null || ci.SerialNumber == "" || ci.Baudrate == 0)
            {
                throw new ArgumentNullException("Some argument of ConnectionIdent is null or not defined.");
            }
        }

        /// <summary>
        /// The base class calls this after every accepted parameter change, whether the device is
        /// open or not, so a new baud rate reaches the device without reopening it.
        /// </summary>
        protected override void ApplyNewConnIdent()
        {
            this.InitFtdiIfNeeded();

            ConnectionIdentFtdid2xx ci = (ConnectionIdentFtdid2xx)this.currentConnIdent;

            ft.SetBaudRate(ci.Baudrate);
        }
        #endregion
    }
}
