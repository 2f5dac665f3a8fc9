/*
 * Tests the physical links on their own. It covers a TCP open against a port with no listener,
 * when SetCommunicationParam closes an open TCP link, and the argument checks of the serial port
 * link before it is ever opened.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.Exceptions.DevComm;
using Xunit;

namespace MelvitiaTests
{
    public class LinkTests
    {
        [Fact]
        public void Open_WithNoPeer_FailsAfterItsAttempts()
        {
            // Binding to port 0 lets the OS pick a free loopback port. Stopping the listener
            // leaves that port with nobody listening, so the connects that Open attempts are
            // refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var comm = new CommunicationTCPIP(Links.Timeouts);
            comm.SetCommunicationParam(new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = port });
            var ex = Assert.Throws<DevCommException>(() => comm.Open());

            Assert.Equal(DevCommErrorEnum.FailOpen, ex.ErrorCode);
            Assert.Contains("(2)", ex.Message);
            // A failed Open must not leave the link reported as open.
            Assert.False(comm.IsOpen());
        }

        /// <summary>
        /// Equal parameters leave an open link alone; a new port closes it.
        /// </summary>
        [Fact]
        public void SetCommunicationParam_ClosesLinkOnlyWhenClosedOnlyParameterChanges()
        {
            using (var peer = new TcpPeer(bytes => null))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                // Same address and port as the open link, so the link must stay open.
                comm.SetCommunicationParam(new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = peer.Port });
                Assert.True(comm.IsOpen());

                // Only the port differs here, and that alone closes the link.
                comm.SetCommunicationParam(new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = peer.Port + 1 });
                Assert.False(comm.IsOpen());
            }
        }

        /// <summary>
        /// The serial port has no peer here (Mono cannot raise RTS/DTR on a pseudo-terminal): only
        /// its parameter rules are tested.
        /// </summary>
        [Fact]
        public void SerialPort_RefusesMissingOrForeignParameters()
        {
            var comm = new CommunicationSerialPort(Links.Timeouts);

            // Before any parameters are set, IsOpen throws rather than answering false.
            Assert.Throws<InvalidOperationException>(() => comm.IsOpen());
            Assert.Throws<ArgumentNullException>(() => comm.SetCommunicationParam(null));
            Assert.Throws<ArgumentException>(() => comm.SetCommunicationParam(new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = 1 }));
            // A serial ident without a port name is refused with ArgumentNullException. None of
            // the refused calls above stores parameters, as the second IsOpen check shows.
            Assert.Throws<ArgumentNullException>(() => comm.SetCommunicationParam(new ConnectionIdentSerialPort { Baudrate = 9600 }));
            Assert.Throws<InvalidOperationException>(() => comm.IsOpen());

            // With complete parameters IsOpen answers false, since nothing was opened.
            comm.SetCommunicationParam(new ConnectionIdentSerialPort { NameSerialPort = "/dev/ttyS99", Baudrate = 9600, Databits = 8, Parity = Parity.None, StopBits = StopBits.One });
            Assert.False(comm.IsOpen());
        }
    }
}
