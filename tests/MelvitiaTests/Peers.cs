/*
 * Test helpers for talking to loopback peers. TcpPeer serves one accepted connection at a time on
 * a background thread. It gathers the bytes it receives and passes them to a handler, and writes
 * back whatever reply the handler returns. Beltevo builds COBS-encoded reply frames, and a handler
 * that turns each parsed request into such a frame. Links opens a TCP communication to a peer's
 * port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DeviceStandIn;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.UsbHid;
using Melvitia.Utils.CalcUtils;

namespace MelvitiaTests
{
    /// <summary>
    /// A peer on 127.0.0.1 that computes each reply from the bytes received: the handler gets the
    /// bytes since the last reply and returns null while it needs more, else the reply (may be empty).
    /// </summary>
    public sealed class TcpPeer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reads back from the started
        /// listener.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Func<List<byte>, byte[]> handler;

        public TcpPeer(Func<List<byte>, byte[]> handler)
        {
            this.handler = handler;
            listener.Start();
            // The listener is started before the serving thread, so Port is valid and connects can
            // queue as soon as the constructor returns.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// Counts replies written; it is incremented with Interlocked because the serving thread
        /// writes it while tests read it.
        /// </summary>
        public int Requests;

        /// <summary>
        /// The connection being served, replaced on each accept and null until the first one.
        /// </summary>
        private TcpClient client;

        /// <summary>
        /// Closes the connection of the present client, as a device that restarts does.
        /// </summary>
        public void DropClient() => client.Close();

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // The next client is accepted only after this connection's reads end.
                    using (client = listener.AcceptTcpClient())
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
                                // The handler sees everything received since the last reply. A
                                // null result keeps the bytes, so a request split across reads is
                                // answered once it is complete.
                                byte[] reply = handler(received);
                                if (reply != null)
                                {
                                    Interlocked.Increment(ref Requests);
                                    // Cleared before writing, so the next request starts empty; an
                                    // empty reply still counts in Requests but writes nothing.
                                    received.Clear();
                                    stream.Write(reply, 0, reply.Length);
                                }
                            }
                        }
                        catch (Exception) when (!client.Connected)
                        {
                            // Dropped.
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Listener stopped.
            }
        }

        /// <summary>
        /// Stopping the listener makes AcceptTcpClient throw, which ends Serve through its outer
        /// catch.
        /// </summary>
        public void Dispose() => listener.Stop();
    }

    public static class Beltevo
    {
        /// <summary>
        /// A reply frame: raw header, data and CRC, COBS encoded behind the frame detect.
        /// </summary>
        public static byte[] Frame(byte sender, byte number, byte cmd, byte[] subAddress, byte[] data, int crcDelta = 0)
        {
            var raw = new List<byte> { sender, number, cmd };
            raw.AddRange(subAddress);
            // The data length is written high byte first, e.g. 300 bytes gives 0x01, 0x2C.
            raw.Add((byte)(data.Length >> 8));
            raw.Add((byte)data.Length);
            raw.AddRange(data);
            // A non-zero crcDelta sends a deliberately wrong checksum; the ushort cast wraps it at
            // 16 bits, e.g. 0xFFFF plus 1 becomes 0x0000.
            ushort crc = (ushort)(Crc16.CalcCRC16(raw.ToArray(), 0, raw.Count) + crcDelta);
            raw.Add((byte)(crc >> 8));
            raw.Add((byte)crc);
            return COBSCodec.EncodeAndPrependFrameDetect(raw.ToArray());
        }

        /// <summary>
        /// A handler that answers each request by reply(request), framed with the request's number.
        /// </summary>
        public static Func<List<byte>, byte[]> Answer(byte sender, Func<BeltevoProtocolWithPNPacket, byte[]> replyData, int crcDelta = 0)
        {
            return bytes =>
            {
                var request = StandInListener.TakeRequest(bytes);
                // The reply echoes the request's packet number, command code and sub-address.
                return request == null ? null
                    : Frame(sender, request.PacketNumber, request.CommandCode, request.SubAddress, replyData(request), crcDelta);
            };
        }
    }

    public static class Links
    {
        /// <summary>
        /// Two open attempts with a wait of 10 between them.
        /// </summary>
        public static PhysicalLayerTimeouts Timeouts => new PhysicalLayerTimeouts { OpenCommMaxAttempts = 2, OpenCommWaitBeforeNextAttempt = 10 };

        public static Communication OpenTcp(int port)
        {
            var comm = new CommunicationTCPIP(Timeouts);
            comm.SetCommunicationParam(new ConnectionIdentTCPIP { Address = "127.0.0.1", Port = port });
            comm.Open();
            return comm;
        }
    }
}
