/*
 * Connects to a TCP endpoint with TcpClient and reads and writes through its network stream for
 * the Communication base class. The open state is kept in its own isOpen flag. That flag is set
 * only after both the connection and the stream exist, and it is cleared by InternalClose, which
 * also drops the client and the stream. Each open builds a new client, and the connect wait is
 * bounded by timeouts.ConnectTimeout. Reads never block when no data is waiting: they return 0,
 * which the base Read allows.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;

using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary;

namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
    public class CommunicationTCPIP : Communication
    {
        private TcpClient tcp;
        private Stream str;
        private bool isOpen;

        public CommunicationTCPIP(PhysicalLayerTimeouts timeouts) : base(timeouts)
        {
            tcp = null;
            str = null;
        }

        #region Communication

        protected override bool InternalIsOpen()
        {
            return this.isOpen;
        }

        protected override void InternalOpen()
        {
            tcp = new TcpClient();

            // The receive and send timeouts are fixed in milliseconds and are not taken from the
            // timeouts object.
            tcp.ReceiveTimeout = 1;
            tcp.SendTimeout = 3000;

            ConnectionIdentTCPIP connInd = (ConnectionIdentTCPIP)currentConnIdent;

            IAsyncResult result = tcp.BeginConnect(connInd.Address, connInd.Port, null, null);

            WaitHandle wH = result.AsyncWaitHandle;

            try
            {
                // If the connection is not made within ConnectTimeout milliseconds, the client is
                // closed and a TimeoutException goes to the base Open. The base Open counts this
                // as a failed attempt and may retry.
                if (!result.AsyncWaitHandle.WaitOne(timeouts.ConnectTimeout, false))
                {
                    if (!tcp.Connected)
                    {
                        tcp.Close();
                        throw new TimeoutException();
                    }
                }

                // EndConnect completes the attempt and rethrows any error the connect raised; the
                // catch below then closes the client.
                tcp.EndConnect(result);
            }
            catch
            {
                tcp.Close();
                throw;
            }
            finally
            {
                // The wait handle is released on every path, whether the connect succeeded or
                // failed.
                wH.Close();
            }

            str = tcp.GetStream();

            this.isOpen = true;
        }

        protected override void InternalClose()
        {
            if (str != null)
            {
                str.Close();
            }

            if (tcp != null)
            {
                tcp.Close();
            }

            str = null;
            tcp = null;

            this.isOpen = false;
        }

        protected override void InternalWrite(byte[] buffer, int offset, int count)
        {
            str.Flush();

            str.Write(buffer, offset, count);
        }

        public override int ReadBufferSize
        {
            get 
            {
                // Reads the size of the client's socket buffer, so it needs an open connection,
                // since tcp is null before the first open and after a close.
                return tcp.ReceiveBufferSize;
            }
        }

        protected override int InternalRead(byte[] buffer, int offset, int count)
        {
            // When Available is 0 the method returns at once, so a read never waits on the stream.
            // Otherwise str.Read returns up to count of the bytes already received.
            if (tcp.Available == 0)
            {
                return 0;
            }
            else
            {
                return str.Read(buffer, offset, count);
            }
        }

        public override void Dispose()
        {
            if (this.IsOpen())
            {
                this.Close();
            }

            if (str != null)
            {
                str.Dispose();
            }
            str = null;
            tcp = null;
        }

        /// <summary>
        /// Vrací typ  
        /// </summary>
        protected override Type GetConnectionIdentType()
        {
            return typeof(ConnectionIdentTCPIP);
        }

        protected override void CheckNewConnIdent(ConnectionIdent newConnIdent)
        {
            ConnectionIdentTCPIP c = (ConnectionIdentTCPIP)newConnIdent;

            if (c.Address == null || c.Port == 0)
            {
                throw new ArgumentNullException("Some argument of connectionIdent is null.");
            }
        }
        #endregion
    }
}
