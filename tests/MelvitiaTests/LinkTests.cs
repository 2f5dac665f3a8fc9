using System;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibraryCommon.ExternalLibrary;
using Melvitia.Exceptions.DevComm;
using Xunit;

namespace MelvitiaTests
{
    public class LinkTests
    {
        /// <summary>
        /// One ULogger memory read through each link that runs here; FTDI and USB HID reach the peer
        /// through the driver stand-ins and the address their environment variable gives.
        /// </summary>
        [Theory]
        [InlineData("udp")]
        [InlineData("ftdi")]
        [InlineData("usbhid")]
        public void Link_CarriesOneExchange(string link)
        {
            var answer = Beltevo.Answer(6, BeltevoProtocolTests.MemoryRead);
            using (var udpPeer = new UdpPeer(answer))
            using (var tcpPeer = new TcpPeer(answer))
            {
                Communication comm;
                switch (link)
                {
                    case "udp":
                        comm = new CommunicationUDP(Links.Timeouts);
                        comm.SetCommunicationParam(new ConnectionIdentUDP { Address = "127.0.0.1", Port = udpPeer.Port });
                        break;
                    case "ftdi":
                        Environment.SetEnvironmentVariable(StandInAddressBook.FtdiVariable, "FT0001=127.0.0.1:" + tcpPeer.Port);
                        comm = new CommunicationFTDID2xx(Links.Timeouts);
                        comm.SetCommunicationParam(new ConnectionIdentFtdid2xx { SerialNumber = "FT0001", Baudrate = 115200 });
                        break;
                    default:
                        Environment.SetEnvironmentVariable(StandInAddressBook.UsbHidVariable, "04D8:003F:HID0001=127.0.0.1:" + tcpPeer.Port);
                        comm = new CommunicationUsbHid(Links.Timeouts);
                        comm.SetCommunicationParam(new ConnectionIdentUsbHid { VendorIdInt = 0x04D8, ProductIdInt = 0x003F, SerialNumber = "HID0001" });
                        break;
                }

                using (comm)
                {
                    comm.Open();
                    var response = BeltevoProtocolTests.ReadResponse();
                    new ULoggerProtocol(comm, BeltevoProtocolTests.Config()).Send(BeltevoProtocolTests.ReadRequest(), response);
                    Assert.Equal(Enumerable.Range(0, 256).Select(i => (byte)(i + 0x82)), response.PacketWithPN.Data);
                }
            }
        }

        [Fact]
        public void Open_WithNoPeer_FailsAfterItsAttempts()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var comm = new CommunicationTCPIP(Links.Timeouts);
            comm.SetCommunicationParam(new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = port });
            var ex = Assert.Throws<DevCommException>(() => comm.Open());

            Assert.Equal(DevCommErrorEnum.FailOpen, ex.ErrorCode);
            Assert.Contains("(2)", ex.Message);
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
                comm.SetCommunicationParam(new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = peer.Port });
                Assert.True(comm.IsOpen());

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

            Assert.Throws<InvalidOperationException>(() => comm.IsOpen());
            Assert.Throws<ArgumentNullException>(() => comm.SetCommunicationParam(null));
            Assert.Throws<ArgumentException>(() => comm.SetCommunicationParam(new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = 1 }));
            Assert.Throws<ArgumentNullException>(() => comm.SetCommunicationParam(new ConnectionIdentSerialPort { Baudrate = 9600 }));
            Assert.Throws<InvalidOperationException>(() => comm.IsOpen());

            comm.SetCommunicationParam(new ConnectionIdentSerialPort { NameSerialPort = "/dev/ttyS99", Baudrate = 9600, Databits = 8, Parity = Parity.None, StopBits = StopBits.One });
            Assert.False(comm.IsOpen());
        }
    }
}
