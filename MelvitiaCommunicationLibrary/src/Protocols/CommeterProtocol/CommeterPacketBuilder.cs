using System;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.CommunicationLibrary.Protocols.RegisterReadWriteProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.CommeterProtocol;

namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
    /// <summary>
    /// Provides functionality for building of CommeterPackets
    /// </summary>
    public class CommeterPacketBuilder : PacketBuilder
    {
        /// <summary>
        /// Parsing is not supported for Commeter packets.
        /// </summary>
        /// <param name="packet">Packet to be parsed</param>
        /// <returns>Never returns</returns>
        /// <exception cref="InvalidOperationException">Always thrown</exception>
        public override PacketBuilderResultEnum ParsePacket(Packet packet)
        {
            throw new InvalidOperationException("Function ParsePacket is not indtended for use with Commeters.");
        }
        
        /// <summary>
        /// Frame layout: the code, then the total length minus 2, then the fields for the command,
        /// then the checksum of every byte before it.
        /// </summary>
        public override PacketBuilderResultEnum BuildPacket(Packet packet)
        {
            if (packet == null || !(packet is CommeterRequestPacket))
            {
                throw new ArgumentException("Illegal value of parameter packet");
            }

            CommeterRequestPacket castedPacket = (CommeterRequestPacket) packet;

            // Allocate memory for raw packet
            if (!Consts.REQ_CMD_LENS.ContainsKey(castedPacket.CommandCode))
            {
                // An unknown code is thrown as a plain Exception. InternalSend wraps it as
                // UnableToBuildPacket.
                throw new Exception(string.Format("Unknown command code: {0:x2}", castedPacket.CommandCode));
            }

            castedPacket.RawPacket = new byte[Consts.REQ_CMD_LENS[castedPacket.CommandCode]];

            // Fill in raw packet with correct values
            castedPacket.RawPacket[0] = castedPacket.CommandCode;
            // Example: a total length of 6 gives a length byte of 4, which counts the bytes after
            // it including the checksum.
            castedPacket.RawPacket[1] = (byte)(Consts.REQ_CMD_LENS[castedPacket.CommandCode] - 2);
            // The positions are fixed, so the lengths in the table must leave room. Command 6
            // needs at least 6 bytes, and commands 5 and 2 need at least 5 and 4.
            if (castedPacket.CommandCode == 5 || 
                castedPacket.CommandCode == 6)
            {
                castedPacket.RawPacket[2] = castedPacket.AddrH;
                castedPacket.RawPacket[3] = castedPacket.AddrL;
            }
            if (castedPacket.CommandCode == 6)
            {
                castedPacket.RawPacket[4] = castedPacket.Data;
            }
            if (castedPacket.CommandCode == 2)
            {
                castedPacket.RawPacket[2] = castedPacket.Register;
            }
            // The last byte is the sum of all the bytes before it, so every field has to be set
            // before this line runs.
            castedPacket.RawPacket[
                Consts.REQ_CMD_LENS[castedPacket.CommandCode] - 1] =
                ComputeCheckSum(castedPacket.RawPacket, 0, Consts.REQ_CMD_LENS[castedPacket.CommandCode] - 1);

            return PacketBuilderResultEnum.Ok;
        }

        /// <summary>
        /// Computes check sum (sum of all given bytes)
        /// </summary>
        /// <param name="buffer">Buffer for check sum computation</param>
        /// <param name="offset">Offset in buffer</param>
        /// <param name="count">Count of bytes</param>
        /// <returns>Computed check sum (only LowByte may be set)</returns>
        public static byte ComputeCheckSum(byte[] buffer, int offset, int count)
        {
            // The same sum is used by ComputeCheckSum in CommeterProtocol to check replies, so
            // sent and received frames are checked the same way.
            return RSLoggerProtocol.RSLoggerPacketBuilder.ComputeCheckSum(buffer, offset, count);
        }
    }
}
