/*
 * Runs the byte-oriented protocols (Commeter, RSLogger, MSP bootloader, flash monitor and XPort
 * flash) against a TcpPeer whose reply function plays the device. The Commeter and RSLogger
 * replies check the request's additive checksum with Sum, build answers with WithSum and can spoil
 * one byte through checksumDelta to provoke checksum errors. Fast sets the first and later
 * char-to-char timeouts to 300 and 100 ms. Each test asserts the parsed packet, the number of
 * requests the peer counted, the elapsed time or the DevCommException error code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.Protocols.CommeterProtocol;
using Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol;
using Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;
using Melvitia.Exceptions.DevComm;
using Melvitia.Types;
using Xunit;

namespace MelvitiaTests
{
    public class ByteProtocolTests
    {
        /// <summary>
        /// Additive checksum, the byte sum mod 256: 5 + 2 + 0x26 gives 0x2D.
        /// </summary>
        private static byte Sum(IEnumerable<byte> bytes) => (byte)bytes.Sum(b => b);

        /// <summary>
        /// Appends that checksum: WithSum(7, 2, 21) gives 7, 2, 21, 30.
        /// </summary>
        private static byte[] WithSum(params byte[] bytes) => bytes.Append(Sum(bytes)).ToArray();

        /// <summary>
        /// Both timeouts are in milliseconds and kept short so failures end quickly.
        /// </summary>
        private static T Fast<T>() where T : CharToCharProtocolConfiguration, new() =>
            new T { FirstCharToCharTimeout = 300, ChartToCharTimeout = 100 };

        /// <summary>
        /// A Commeter device: command 5 reads the byte at AddrH:AddrL (here their XOR), command 7
        /// answers 21 twice (before and after the erase).
        /// </summary>
        private static Func<List<byte>, byte[]> Commeter(int checksumDelta = 0) => bytes =>
        {
            // Returns null while fewer than 3 bytes, or fewer than bytes[1] + 2, have arrived.
            if (bytes.Count < 3 || bytes.Count < bytes[1] + 2) return null;
            // Asserts that the request's last byte is the checksum of all bytes before it.
            Assert.Equal(Sum(bytes.Take(bytes.Count - 1)), bytes.Last());
            // Command 5 gets one reply carrying bytes[2] XOR bytes[3]; any other command gets the
            // 4-byte reply 7, 2, 21, 30 twice.
            byte[] reply = bytes[0] == 5 ? WithSum(5, 2, (byte)(bytes[2] ^ bytes[3])) : WithSum(7, 2, 21).Concat(WithSum(7, 2, 21)).ToArray();
            // Index 3 is the checksum byte of the first reply, so a non-zero delta breaks only
            // that checksum.
            reply[3] += (byte)checksumDelta;
            return reply;
        };

        [Fact]
        public void Commeter_ReadsByteAtAddress()
        {
            using (var peer = new TcpPeer(Commeter()))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var response = new CommeterProtocolResponse();
                new CommeterProtocol(comm, Fast<CommeterProtocolConfiguration>()).Send(new CommeterProtocolRequest(5, 0x12, 0x34), response);
                // 0x12 XOR 0x34 = 0x26.
                Assert.Equal(new byte[] { 0x26 }, response.Packet.Data);
            }
        }

        [Fact]
        public void Commeter_EraseReadsBothReplies()
        {
            using (var peer = new TcpPeer(Commeter()))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var response = new CommeterProtocolResponse();
                new CommeterProtocol(comm, Fast<CommeterProtocolConfiguration>()).Send(new CommeterProtocolRequest(7), response);
                Assert.Equal(new byte[] { 21 }, response.Packet.Data);
                // Both replies answer a single request, so the protocol reads the second reply on
                // its own.
                Assert.Equal(1, peer.Requests);
            }
        }

        [Fact]
        public void Commeter_WrongChecksum_EndsInInvalidPacketCheckSum()
        {
            using (var peer = new TcpPeer(Commeter(checksumDelta: 1)))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var ex = Assert.Throws<DevCommException>(() =>
                    new CommeterProtocol(comm, Fast<CommeterProtocolConfiguration>()).Send(new CommeterProtocolRequest(5, 1, 2), new CommeterProtocolResponse()));
                Assert.Equal(DevCommErrorEnum.InvalidPacketCheckSum, ex.ErrorCode);
            }
        }

        /// <summary>
        /// An RSLogger device: command 1 answers 16 bytes computed from Byte1, command 6 (erase)
        /// answers busy then done; status gives the status of every reply.
        /// </summary>
        private static Func<List<byte>, byte[]> RSLogger(byte status = 0, int checksumDelta = 0) => bytes =>
        {
            // Returns null until 5 bytes are there: four bytes and, at index 4, their checksum.
            if (bytes.Count < 5) return null;
            Assert.Equal(Sum(bytes.Take(4)), bytes[4]);
            // Status 2 gives the 3-byte reply command, 2, checksum; command 6 gives 6, 1, 7 then
            // 6, 0, 6; any other gives 1, 0, sixteen bytes i * bytes[1] and the checksum, 19 bytes
            // in all.
            byte[] reply = status == 2 ? WithSum(bytes[0], 2)
                : bytes[0] == 6 ? WithSum(6, 1).Concat(WithSum(6, 0)).ToArray()
                : WithSum(new byte[] { 1, 0 }.Concat(Enumerable.Range(0, 16).Select(i => (byte)(i * bytes[1]))).ToArray());
            // Index 2 is the checksum in the 3-byte reply but the first data byte in the 19-byte
            // one; either way the checksum no longer matches.
            reply[2] += (byte)checksumDelta;
            return reply;
        };

        [Fact]
        public void RSLogger_ReadsData()
        {
            using (var peer = new TcpPeer(RSLogger()))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var response = new RSLoggerProtocolResponse();
                new RSLoggerProtocol(comm, Fast<RSLoggerProtocolConfiguration>()).Send(new RSLoggerProtocolRequest(1, 3, 0, 0), response);
                // bytes[1] is 3, so the data run 0, 3, 6, ..., 45.
                Assert.Equal(Enumerable.Range(0, 16).Select(i => (byte)(i * 3)), response.Packet.Data);
            }
        }

        [Fact]
        public void RSLogger_EraseReadsBusyThenDone()
        {
            using (var peer = new TcpPeer(RSLogger()))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var response = new RSLoggerProtocolResponse();
                new RSLoggerProtocol(comm, Fast<RSLoggerProtocolConfiguration>()).Send(new RSLoggerProtocolRequest(6, 0, 0, 0), response);
                // Status 0 comes from the second reply 6, 0, 6, after the 6, 1, 7 reply; the peer
                // still counts only one request.
                Assert.Equal(0, response.Packet.Status);
                Assert.Equal(1, peer.Requests);
            }
        }

        [Fact]
        public void RSLogger_ErrorStatus_IsRepeatedThenThrownAsDeviceError()
        {
            using (var peer = new TcpPeer(RSLogger(status: 2)))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var ex = Assert.Throws<DevCommException>(() =>
                    new RSLoggerProtocol(comm, Fast<RSLoggerProtocolConfiguration>()).Send(new RSLoggerProtocolRequest(1, 3, 0, 0), new RSLoggerProtocolResponse()));
                Assert.Equal(DevCommErrorEnum.DeviceErrorResponse, ex.ErrorCode);
                // The status byte 2 becomes the device error code.
                Assert.Equal(2, ex.DeviceErrorResponseCode);
                Assert.Equal(DevType.RSLogger, ex.DeviceType);
                // The request was sent 3 times before the protocol threw.
                Assert.Equal(3, peer.Requests);
            }
        }

        [Fact]
        public void RSLogger_WrongChecksum_EndsInChecksumValidation()
        {
            using (var peer = new TcpPeer(RSLogger(checksumDelta: 1)))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var ex = Assert.Throws<DevCommException>(() =>
                    new RSLoggerProtocol(comm, Fast<RSLoggerProtocolConfiguration>()).Send(new RSLoggerProtocolRequest(1, 3, 0, 0), new RSLoggerProtocolResponse()));
                Assert.Equal(DevCommErrorEnum.Error_ChecksumValidation, ex.ErrorCode);
            }
        }

        /// <summary>
        /// A bootloader or flash monitor that answers 0x90 and the bytes it got, inverted.
        /// </summary>
        private static readonly Func<List<byte>, byte[]> Inverting = bytes => new byte[] { 0x90 }.Concat(bytes.Select(b => (byte)~b)).ToArray();

        [Fact]
        public void MspBootloader_ChecksPrefixAndReadsReply()
        {
            using (var peer = new TcpPeer(Inverting))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var protocol = new MspBootloaderProtocol(comm, Fast<MspBootloaderProtocolConfiguration>());
                var response = new MspBootloaderProtocolResponse();
                // 0x80, 0x01 come back as 0x90, 0x7F, 0xFE; the request expects prefix 0x90 and is
                // given 3, the length of this reply.
                protocol.Send(new MspBootloaderProtocolRequest(new byte[] { 0x80, 0x01 }, new byte[] { 0x90 }, 3), response);
                Assert.Equal(new byte[] { 0x90, 0x7F, 0xFE }, response.Packet.RawPacket);

                // The same protocol object is reused; expecting prefix 0xA0 while the reply starts
                // with 0x90 ends in PacketCantBeRecognized.
                var ex = Assert.Throws<DevCommException>(() =>
                    protocol.Send(new MspBootloaderProtocolRequest(new byte[] { 0x80 }, new byte[] { 0xA0 }, 2), new MspBootloaderProtocolResponse()));
                Assert.Equal(DevCommErrorEnum.PacketCantBeRecognized, ex.ErrorCode);
            }
        }

        [Fact]
        public void FlashMonitor_ReadsReplyOrSpinWaitsWithoutReading()
        {
            // A request starting with 0x00 gets an empty reply, so only the spin-wait can let that
            // Send finish.
            using (var peer = new TcpPeer(bytes => bytes[0] == 0 ? new byte[0] : Inverting(bytes)))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var protocol = new FlashMonitorProtocol(comm, Fast<FlashMonitorProtocolConfiguration>());
                var response = new FlashMonitorProtocolResponse();
                // 0x55 inverted is 0xAA.
                protocol.Send(new FlashMonitorProtocolRequest(new byte[] { 0x55 }, null, 2), response);
                Assert.Equal(new byte[] { 0x90, 0xAA }, response.Packet.RawPacket);

                // SpinwaitInsteadOfCheckingResponse makes Send wait SpinwaitMiliseconds, here 20,
                // instead of checking a reply.
                var spinwait = new FlashMonitorProtocolRequest(new byte[] { 0x00 }, null, 2) { SpinwaitInsteadOfCheckingResponse = true, SpinwaitMiliseconds = 20 };
                var watch = Stopwatch.StartNew();
                protocol.Send(spinwait, new FlashMonitorProtocolResponse());
                // The upper bound of 250 ms lies below the 300 ms FirstCharToCharTimeout set by
                // Fast.
                Assert.InRange(watch.ElapsedMilliseconds, 40, 250);
            }
        }

        /// <summary>
        /// An XPort module that answers a read of an area with the reply header and the area's bytes.
        /// </summary>
        [Fact]
        public void XPortFlash_ReadsArea()
        {
            using (var peer = new TcpPeer(bytes =>
            {
                // The mask is cloned so the next line does not change the shared Consts array.
                byte[] header = (byte[])Consts.READ_HEADER_REPLY_MASK.Clone();
                // Keeps the mask's high nibble and takes the low nibble from request byte 3.
                header[3] = (byte)((header[3] & 0xF0) | (bytes[3] & 0x0F));
                // After the header come AREA_LENS[Network] bytes, byte i being i XOR request byte
                // 3.
                return header.Concat(Enumerable.Range(0, Consts.AREA_LENS[AreaEnum.Network]).Select(i => (byte)(i ^ bytes[3]))).ToArray();
            }))
            using (var comm = Links.OpenTcp(peer.Port))
            {
                var response = new XPortFlashProtocolResponse();
                new XPortFlashProtocol(comm, Fast<XPortFlashProtocolConfiguration>())
                    .Send(new XPortFlashProtocolRequest(Job.READ, AreaEnum.Network, null, VersionEnum.V1, false), response);

                // The assertion takes request byte 3 to be 0xE0 | the area number, which is then
                // the XOR key of every data byte, and expects 64 of them.
                byte area = (byte)(0xE0 | AreaHelper.AreaToNumber(AreaEnum.Network));
                Assert.Equal(Enumerable.Range(0, 64).Select(i => (byte)(i ^ area)), response.Packet.Data);
            }
        }
    }
}
