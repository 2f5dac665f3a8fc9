using System;

namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
    /// <summary>
    /// Builds the five-byte request: command code, three parameter bytes and their checksum.
    /// Replies are read and checked by the protocol itself.
    /// </summary>
    public class RSLoggerPacketBuilder : PacketBuilder
    {
        public override PacketBuilderResultEnum BuildPacket(Packet packet)
        {
            if (packet == null || !(packet is RSLoggerRequestPacket))
            {
                throw new ArgumentException("Illegal value of parameter packet");
            }

            var request = (RSLoggerRequestPacket)packet;
            request.RawPacket = new byte[] { request.CommandCode, request.Byte1, request.Byte2, request.Byte3, 0 };
            request.RawPacket[4] = ComputeCheckSum(request.RawPacket, 0, 4);

            return PacketBuilderResultEnum.Ok;
        }

        public override PacketBuilderResultEnum ParsePacket(Packet packet)
        {
            throw new InvalidOperationException("Function ParsePacket is not intended for use with RSLogger.");
        }

        /// <summary>
        /// Sum of the bytes, truncated to 8 bits.
        /// </summary>
        public static byte ComputeCheckSum(byte[] buffer, int offset, int count)
        {
            int sum = 0;

            for (int i = offset; i < offset + count; i++)
            {
                sum += buffer[i];
            }

            return (byte)sum;
        }
    }
}
