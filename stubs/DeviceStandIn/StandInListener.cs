// Stand-in support: the links of the ULogger stand-in, TCP and UDP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.UsbHid;

namespace DeviceStandIn
{
    /// <summary>
    /// Listens on TCP and UDP on the same port of 127.0.0.1 (port 0: a free one) and hands each
    /// request to the device. A UDP reply goes in datagrams of at most 512 bytes, the read buffer
    /// of the UDP link. With a search end point it also answers the Ethernet search datagram, which
    /// arrives there (a broadcast address, shared by every module), from its own UDP port.
    /// </summary>
    public sealed class StandInListener : IDisposable
    {
        private const int UdpDatagramSize = 512;
        private readonly ULoggerDevice device;
        private readonly TcpListener tcp;
        private readonly UdpClient udp;
        private UdpClient search;

        public StandInListener(ULoggerDevice device, int port, IPEndPoint searchEndPoint = null)
        {
            this.device = device;
            tcp = new TcpListener(IPAddress.Loopback, port);
            tcp.Start();
            Port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port));
            new Thread(AcceptTcp) { IsBackground = true }.Start();
            new Thread(ServeUdp) { IsBackground = true }.Start();
            if (searchEndPoint != null)
            {
                search = new UdpClient { ExclusiveAddressUse = false };
                search.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                search.Client.Bind(searchEndPoint);
                new Thread(AnswerSearch) { IsBackground = true }.Start();
            }
        }

        public int Port { get; private set; }

        /// <summary>
        /// The request at the start of the bytes, taken out of them, or null while it is incomplete;
        /// a broken frame is dropped up to the next frame detect.
        /// </summary>
        public static BeltevoProtocolWithPNPacket TakeRequest(List<byte> bytes)
        {
            var builder = new BeltevoProtocolsWithPNPacketBuilder();
            while (true)
            {
                int start = bytes.IndexOf(COBSCodec.FrameDetect);
                bytes.RemoveRange(0, start < 0 ? bytes.Count : start);
                if (bytes.Count < 12)
                {
                    return null;
                }

                try
                {
                    var packet = new BeltevoProtocolWithPNPacket { CobsEncodedRawPacket = bytes.ToArray() };
                    packet.ExpectedPacketLength = 11 + builder.GetDataLength(packet.CobsEncodedRawPacket);
                    if (builder.ParsePacket(packet) != PacketBuilderResultEnum.Ok)
                    {
                        return null;
                    }

                    bytes.Clear();
                    return packet;
                }
                catch (Exception)
                {
                    bytes.RemoveAt(0);
                }
            }
        }

        private void AcceptTcp()
        {
            try
            {
                while (true)
                {
                    TcpClient client = tcp.AcceptTcpClient();
                    new Thread(() => ServeTcp(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // Listener stopped.
            }
        }

        private void ServeTcp(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var received = new List<byte>();
                    byte[] buffer = new byte[4096];
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        received.AddRange(buffer.Take(count));
                        BeltevoProtocolWithPNPacket request;
                        while ((request = TakeRequest(received)) != null)
                        {
                            byte[] reply = device.Answer(request);
                            stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
                catch (Exception)
                {
                    // Client gone.
                }
            }
        }

        private void ServeUdp()
        {
            try
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var request = TakeRequest(udp.Receive(ref from).ToList());
                    if (request != null)
                    {
                        byte[] reply = device.Answer(request);
                        for (int offset = 0; offset < reply.Length; offset += UdpDatagramSize)
                        {
                            byte[] part = reply.Skip(offset).Take(UdpDatagramSize).ToArray();
                            udp.Send(part, part.Length, from);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Closed.
            }
        }

        private void AnswerSearch()
        {
            try
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    if (search.Receive(ref from).SequenceEqual(new byte[] { 0x4E }))
                    {
                        byte[] answer = device.SearchAnswer();
                        udp.Send(answer, answer.Length, from);
                    }
                }
            }
            catch (Exception)
            {
                // Closed.
            }
        }

        public void Dispose()
        {
            tcp.Stop();
            udp.Close();
            search?.Close();
        }
    }
}
