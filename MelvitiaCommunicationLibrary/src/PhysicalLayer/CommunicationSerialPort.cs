/*
 * Wraps a System.IO.Ports.SerialPort as a Communication and maps the base class hooks onto that
 * port. The port is created once, in the constructor, with a zero read timeout and an infinite
 * write timeout, so a read returns at once with whatever bytes are buffered and a write blocks
 * until it is done. Parameter changes are split in two. The port name is applied only in the hook
 * that the base class runs while the port is closed, whereas baud rate, data bits, parity and stop
 * bits are applied on every change. RTS and DTR stay raised for as long as the port is open.
 */
using System;
using System.IO.Ports;
using System.Threading;

using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary;

namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
    public class CommunicationSerialPort : Communication
    {
        private SerialPort sp;

        public CommunicationSerialPort(PhysicalLayerTimeouts timeouts)
            : base(timeouts)
        {
            this.sp = new SerialPort();

            // With a zero read timeout, SerialPort.Read throws TimeoutException when no byte is
            // waiting; InternalRead turns that into a return value of 0.
            this.sp.ReadTimeout = 0;
            this.sp.WriteTimeout = SerialPort.InfiniteTimeout;
        }

        #region Communication

        protected override bool InternalIsOpen()
        {
            return this.sp.IsOpen;
        }

        protected override void InternalOpen()
        {
            if (this.IsOpen())
            {
                return;
            }

            // The lines are raised before Open so they are set as the port opens. On failure they
            // are lowered again, so the next retry of the base Open starts from the same state.
            sp.RtsEnable = true;
            sp.DtrEnable = true;

            try
            {
                this.sp.Open();
            }
            catch
            {
                sp.RtsEnable = false;
                sp.DtrEnable = false;

                throw;
            }
        }

        protected override void InternalClose()
        {
            // The lines are dropped before the optional WaitBeforeClose pause and before the close
            // itself.
            sp.RtsEnable = false;
            sp.DtrEnable = false;

            if (timeouts.WaitBeforeClose > 0)
            {
                Thread.Sleep(timeouts.WaitBeforeClose);
            }

            sp.Close();
        }

        protected override void InternalWrite(byte[] buffer, int offset, int count)
        {
            // Unread input and unsent output from an earlier exchange are dropped, so the next
            // Read sees only data that arrives after this write.
            sp.DiscardOutBuffer();
            sp.DiscardInBuffer();
            
            sp.Write(buffer, offset, count);
        }

        public override int ReadBufferSize
        {
            get 
            {
                // Returns the port's configured receive buffer size, not the number of bytes
                // waiting.
                return sp.ReadBufferSize;
            }
        }

        protected override int InternalRead(byte[] buffer, int offset, int count)
        {
            try
            {
                return sp.Read(buffer, offset, count);
            }
            catch (TimeoutException)
            {
                return 0;
            }
        }

        public override void Dispose()
        {
            if (this.IsOpen())
            {
                this.Close();
            }

            sp.Dispose();
            sp = null;
        }

        /// <summary>
        /// Vrací typ  
        /// </summary>
        protected override Type GetConnectionIdentType()
        {
            return typeof(ConnectionIdentSerialPort);
        }

        protected override void CheckNewConnIdent(ConnectionIdent newConnIdent)
        {
            ConnectionIdentSerialPort ci = (ConnectionIdentSerialPort)newConnIdent;

            if (ci.NameSerialPort == null || ci.Baudrate == 0)
            {
                throw new ArgumentNullException("Some argument of new ConnectionIdent is null.");
            }
        }

        /// <summary>
        /// Vlasní zpracování parametrů po uzavření komunikace.
        /// </summary>
        protected override void ApplyNewConnIdentClosedCommNeeded()
        {
            // SerialPort refuses a new PortName while it is open. The base class calls this only
            // on the first set, or after closing the port when the interface part of the
            // parameters changes.
            this.sp.PortName = ((ConnectionIdentSerialPort)this.currentConnIdent).NameSerialPort;
        }

        /// <summary>
        /// Vlasní zpracování parametrů po změnu přenosového rozhraní.
        /// </summary>
        /// <exception cref="InvalidCastException">Parametry nejsou správného typu.</exception>
        protected override void ApplyNewConnIdent()
        {
            // These settings can be changed on an open port, so they are applied on every
            // parameter change.
            ConnectionIdentSerialPort ci = (ConnectionIdentSerialPort)this.currentConnIdent;

            this.sp.BaudRate = ci.Baudrate;
            this.sp.DataBits = ci.Databits;
            this.sp.Parity = ci.Parity;
            this.sp.StopBits = ci.StopBits;
        }
        #endregion
    }
}
