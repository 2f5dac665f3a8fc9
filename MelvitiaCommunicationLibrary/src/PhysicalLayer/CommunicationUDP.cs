/*
 * Exchanges datagrams with a single remote endpoint through UdpClient for the Communication base
 * class. InternalOpen builds a new client and connects it to the address and port of the current
 * ConnectionIdentUDP, which fixes the default destination for sends; InternalClose closes and
 * drops that client. The open state is reported by the isOpen flag rather than by the socket.
 * Reads return 0 without waiting when nothing has arrived.
 */
using System;
using System.Net.Sockets;

using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
    public class CommunicationUDP : Communication
    {
        private UdpClient udp;
        private bool isOpen;

        public CommunicationUDP(PhysicalLayerTimeouts timeouts) : base(timeouts)
        {
            udp = null;
        }

        protected override bool InternalIsOpen()
        {
            return this.isOpen;
        }

        protected override void InternalOpen()
        {
            udp = new UdpClient();

            udp.Client.ReceiveTimeout = 1;
            udp.Client.SendTimeout = 3000;

            ConnectionIdentUDP connInd = (ConnectionIdentUDP)currentConnIdent;
            try
            {
                // Connecting a UDP client only sets the default remote endpoint, so Send then
                // needs no address. On failure the client is closed and the error passes to the
                // retry loop of the base Open.
                udp.Connect(connInd.Address, connInd.Port);
            }
            catch
            {
                udp.Close();
                throw;
            }

            this.isOpen = true;        
        }

        protected override void InternalClose()
        {
            if (udp != null)
            {
                udp.Close();
            }

            udp = null;

            this.isOpen = false;
        }

        protected override void InternalWrite(byte[] buffer, int offset, int count)
        {
            byte[] outBuffer;

            // Send always takes data from element zero, so a nonzero offset makes a copy of the
            // slice first. Example: offset 4 and count 10 send buffer[4..13].
            if (offset > 0)
            {
                outBuffer = new byte[count];
                Array.Copy(buffer, offset, outBuffer, 0, count);
            }
            else
            {
                outBuffer = buffer;
            }

            udp.Send(outBuffer, count);
        }

        public override int ReadBufferSize
        {
            get
            {
                // This is a fixed value and is not read from the socket.
                return 512;
            }
        }

        protected override int InternalRead(byte[] buffer, int offset, int count)
        {
            // When nothing is available the method returns 0 at once. Otherwise a single Receive
            // call copies at most count received bytes into buffer at offset.
            if (udp.Client.Available == 0)
            {
                return 0;
            }
            else
            {
                return udp.Client.Receive(buffer, offset, count, SocketFlags.None);
            }
        }

        public override void Dispose()
        {
            if (this.IsOpen())
            {
                this.Close();
            }

            udp = null;
        }

        protected override Type GetConnectionIdentType()
        {
            return typeof(ConnectionIdentUDP);
        }

        protected override void CheckNewConnIdent(ConnectionIdent newConnIdent)
        {
            ConnectionIdentUDP c = (ConnectionIdentUDP)newConnIdent;

            // A null address or a zero port is rejected with ArgumentNullException before the
            // ident is stored.
            if (c.Address == null || c.Port == 0)
            {
                throw new ArgumentNullException("Some argument of connectionIdent is null.");
            }
        }

    }
}
