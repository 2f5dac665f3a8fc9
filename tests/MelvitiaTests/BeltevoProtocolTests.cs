/*
 * Drives ULoggerProtocol, MultiloggerProtocol, SgxSensorProtocol and the MS6_55 packet builder
 * against a TcpPeer over a TCP link from Links.OpenTcp. Each test gives the peer a function from
 * the bytes received so far to a reply, built with Beltevo.Answer or Beltevo.Frame. It then checks
 * either the parsed response or the DevCommException that Send throws. Config keeps the
 * frame-detect and char-to-char timeouts at 300 and 100 ms so failing cases end quickly, and
 * MemoryRead makes every reply byte predictable from the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceStandIn;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MS6_55Protocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;
using Melvitia.Types;
using Xunit;

namespace MelvitiaTests
{
    public class BeltevoProtocolTests
    {
        /// <summary>
        /// The first byte, 0x82, seeds MemoryRead, so every data byte of a reply can be checked
        /// against it.
        /// </summary>
        private static readonly byte[] SubAddress = { 0x82, 0x00, 0x80, 0x00 };

        /// <summary>
        /// Both timeouts are in milliseconds; ignoredUnexpected fills
        /// NumOfIgnoredUnexpectedResponses and is 3 unless a test passes another count.
        /// </summary>
        public static BeltevoProtocolWithPNConfiguration Config(int ignoredUnexpected = 3) =>
            new BeltevoProtocolWithPNConfiguration { TimeoutFrameDetect = 300, TimeoutCharToChar = 100, NumOfIgnoredUnexpectedResponses = ignoredUnexpected };

        /// <summary>
        /// A memory read: 256 bytes a page, computed from the sub-address.
        /// </summary>
        public static byte[] MemoryRead(BeltevoProtocolWithPNPacket request) =>
            Enumerable.Range(0, 256 * request.Data[0]).Select(i => (byte)(i + request.SubAddress[0])).ToArray();

        /// <summary>
        /// Reads one page: command 19 at SubAddress with data byte 1, so MemoryRead answers 256
        /// bytes.
        /// </summary>
        public static ULoggerProtocolRequest ReadRequest() => new ULoggerProtocolRequest(1, 19, SubAddress, new byte[] { 1 });

        /// <summary>
        /// Expects command 19, the same sub-address and 256 data bytes, matching what ReadRequest
        /// asks for.
        /// </summary>
        public static ULoggerProtocolResponse ReadResponse() =>
            new ULoggerProtocolResponse { ExpectedCmdCode = 19, ExpectedSubAddress = SubAddress, ExpectedDataLength = 256 };

        /// <summary>
        /// Pairs a protocol with a request and response of the same device type, all describing the
        /// one-page read of ReadRequest and ReadResponse.
        /// </summary>
        private static (Protocol, Request, BeltevoProtocolWithPNResponse) Create(DevType devType, Communication comm)
        {
            switch (devType)
            {
                case DevType.uLogger:
                    return (new ULoggerProtocol(comm, Config()), ReadRequest(), ReadResponse());
                case DevType.Multilogger:
                    return (new MultiloggerProtocol(comm, Config()),
                        new MultiloggerProtocolRequest(1, 19, SubAddress, new byte[] { 1 }, MultiloggerProtocolCmdGroupEnum.Std),
                        new MultiloggerProtocolResponse { ExpectedCmdCode = 19, ExpectedSubAddress = SubAddress, ExpectedDataLength = 256 });
                // Every device type other than uLogger and Multilogger takes this branch,
                // SgxSensor among them.
                default:
                    return (new SgxSensorProtocol(comm, Config()), new SgxSensorProtocolRequest(1, 19, SubAddress, new byte[] { 1 }),
                        new SgxSensorProtocolResponse { ExpectedCmdCode = 19, ExpectedSubAddress = SubAddress, ExpectedDataLength = 256 });
            }
        }

        [Theory]
        [InlineData(DevType.uLogger, 6)]
        [InlineData(DevType.Multilogger, 4)]
        [InlineData(DevType.SgxSensor, 10)]
        public void ProtocolWithPN_ExchangesNumberedPackets(DevType devType, byte sender)
        {
            // Each device type is answered with its own sender byte; uLogger refuses sender 4 in
            // UnexpectedReply_IsRefused.
            using (var peer = new TcpPeer(Beltevo.Answer(sender, MemoryRead)))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                // The protocol and request are created once and reused, so the packet number has
                // to advance across the two Sends.
                var (protocol, request, _) = Create(devType, comm);
                for (byte number = 1; number <= 2; number++)
                {
                    // Only a fresh response is taken from this second triple, so the assertions
                    // cannot see data left from the previous exchange.
                    var (_, _, response) = Create(devType, comm);
                    protocol.Send(request, response);

                    // The first Send yields packet number 1 and the second yields 2.
                    Assert.Equal(number, response.PacketWithPN.PacketNumber);
                    // With sub-address byte 0x82, byte i is (i + 0x82) mod 256: 0x82, 0x83, ...
                    // 0xFF, then 0x00 at index 126.
                    Assert.Equal(Enumerable.Range(0, 256).Select(i => (byte)(i + 0x82)), response.PacketWithPN.Data);
                }
            }
        }

        [Fact]
        public void ProtocolWithPN_SkipsBytesBeforeFrameDetect()
        {
            var answer = Beltevo.Answer(6, MemoryRead);
            // Prepend adds at the front, so the later call comes first and the reply starts 0x00,
            // 0x33 before the frame; a null from answer stays null.
            using (var peer = new TcpPeer(bytes => answer(bytes)?.Prepend((byte)0x33).Prepend((byte)0x00).ToArray()))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var response = ReadResponse();
                new ULoggerProtocol(comm, Config()).Send(ReadRequest(), response);
                // A full 256-byte page shows the two leading bytes were skipped rather than taken
                // into the frame.
                Assert.Equal(256, response.PacketWithPN.Data.Length);
            }
        }

        /// <summary>
        /// ULogger repeats a device error reply only for 0x8A and 0x82; the last one is thrown with
        /// its code, and the response keeps the parsed error reply.
        /// </summary>
        [Theory]
        [InlineData(0xBC, 1)]
        [InlineData(0x8A, 3)]
        public void DeviceErrorReply_IsRepeatedOnlyForListedCodes(byte errorCode, int expectedRequests)
        {
            using (var peer = new TcpPeer(bytes =>
            {
                // Without a request from TakeRequest the peer returns null; otherwise it echoes
                // the request's packet number with command code 0, a zero sub-address and the
                // error code as the only data byte.
                var request = StandInListener.TakeRequest(bytes);
                return request == null ? null : Beltevo.Frame(6, request.PacketNumber, 0, new byte[4], new[] { errorCode });
            }))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var response = ReadResponse();
                // The response is kept outside the lambda so the parsed error reply can still be
                // checked after the throw.
                var ex = Assert.Throws<DevCommException>(() => new ULoggerProtocol(comm, Config()).Send(ReadRequest(), response));

                Assert.Equal(DevCommErrorEnum.DeviceErrorResponse, ex.ErrorCode);
                Assert.Equal(errorCode, ex.DeviceErrorResponseCode);
                Assert.Equal(DevType.uLogger, ex.DeviceType);
                // Code 0xBC is sent once; 0x8A makes the protocol send the request 3 times before
                // throwing.
                Assert.Equal(expectedRequests, peer.Requests);
                Assert.Equal(new[] { errorCode }, response.PacketWithPN.Data);
            }
        }

        [Fact]
        public void CrcMismatch_EndsInCrcMissmatch()
        {
            using (var peer = new TcpPeer(Beltevo.Answer(6, MemoryRead, crcDelta: 1)))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var ex = Assert.Throws<DevCommException>(() => new ULoggerProtocol(comm, Config()).Send(ReadRequest(), ReadResponse()));
                Assert.Equal(DevCommErrorEnum.CrcMissmatch, ex.ErrorCode);
            }
        }

        [Fact]
        public void SilentDevice_EndsInFrameDetectTimeout()
        {
            // Whenever TakeRequest finds a request the peer returns an empty reply, so nothing
            // ever reaches the protocol.
            using (var peer = new TcpPeer(bytes => StandInListener.TakeRequest(bytes) == null ? null : new byte[0]))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var ex = Assert.Throws<DevCommException>(() => new ULoggerProtocol(comm, Config()).Send(ReadRequest(), ReadResponse()));
                Assert.Equal(DevCommErrorEnum.ReadTimeoutDuringSearchForFrameDetect, ex.ErrorCode);
                // The request goes out 3 times before the frame-detect timeout ends the call.
                Assert.Equal(3, peer.Requests);
            }
        }

        /// <summary>
        /// A reply from another sender, or with another data length than expected, is refused.
        /// </summary>
        [Theory]
        [InlineData(4, 256, DevCommErrorEnum.UnexpectedSender)]
        [InlineData(6, 255, DevCommErrorEnum.UnexpectedResponse)]
        public void UnexpectedReply_IsRefused(byte sender, int length, DevCommErrorEnum expected)
        {
            // First case: full length but sender 4 instead of 6. Second case: sender 6 but only
            // 255 of the 256 data bytes ReadResponse expects.
            using (var peer = new TcpPeer(Beltevo.Answer(sender, r => MemoryRead(r).Take(length).ToArray())))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                // Config(1) sets NumOfIgnoredUnexpectedResponses to 1 instead of the default 3.
                var ex = Assert.Throws<DevCommException>(() => new ULoggerProtocol(comm, Config(1)).Send(ReadRequest(), ReadResponse()));
                Assert.Equal(expected, ex.ErrorCode);
            }
        }

        /// <summary>
        /// The MS6_55 packet builder puts the RS485 address where the numbered protocols put the
        /// packet number, both ways.
        /// </summary>
        [Fact]
        public void MS6_55PacketBuilder_CarriesRS485Address()
        {
            // One builder serves the peer's parsing as well as the test's building and parsing.
            var builder = new MS6_55PacketBuilder();
            using (var peer = new TcpPeer(bytes =>
            {
                // Below 12 bytes the peer returns null without trying to parse.
                if (bytes.Count < 12) return null;
                var request = new MS6_55Packet { CobsEncodedRawPacket = bytes.ToArray() };
                // ExpectedPacketLength is 11 plus the data length the builder reads from the
                // encoded bytes; with 3 data bytes that is 14, the value the reply below is given.
                request.ExpectedPacketLength = 11 + builder.GetDataLength(request.CobsEncodedRawPacket);
                if (builder.ParsePacket(request) != PacketBuilderResultEnum.Ok) return null;
                // The RS485 address is passed in Frame's packet-number position and the data goes
                // back reversed, so both directions of the mapping are checked.
                return Beltevo.Frame(6, request.RS485Address, request.CommandCode, request.SubAddress, request.Data.Reverse().ToArray());
            }))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                // 17 is the RS485 address checked at the end; data 1, 2, 3 must come back as 3, 2,
                // 1.
                var request = new MS6_55Packet(1, 17, 3, new byte[] { 0, 0, 0, 9 }, new byte[] { 1, 2, 3 });
                builder.BuildPacket(request);
                comm.Write(request.CobsEncodedRawPacket, 0, request.CobsEncodedRawPacket.Length);

                // 14 = 11 plus the 3 data bytes of the reply.
                var reply = new MS6_55Packet { ExpectedPacketLength = 14 };
                var received = new List<byte>();
                byte[] buffer = new byte[256];
                // Environment.TickCount in milliseconds bounds the read loop to about 2 s in case
                // the reply never parses.
                int start = Environment.TickCount;
                do
                {
                    // Only the count Read returned is appended, and all bytes gathered so far are
                    // handed to the parser each round.
                    received.AddRange(buffer.Take(comm.Read(buffer, 0, buffer.Length)));
                    reply.CobsEncodedRawPacket = received.ToArray();
                } while ((received.Count < 12 || builder.ParsePacket(reply) != PacketBuilderResultEnum.Ok) && Environment.TickCount - start < 2000);

                Assert.Equal(17, reply.RS485Address);
                Assert.Equal(new byte[] { 3, 2, 1 }, reply.Data);
            }
        }
    }
}
