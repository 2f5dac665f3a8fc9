/*
 * Builds FlashMonitor frames by passing the caller's bytes through as they are. BuildPacket sets
 * RawPacket to the request's SendData array itself, with no header, length or checksum added, and
 * ParsePacket always throws.
 */
using System;
using Melvitia.CommunicationLibrary.Protocols.RegisterReadWriteProtocol;

namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
    public class FlashMonitorPacketBuilder: PacketBuilder
    {
        /// <summary>
        /// Parsing is not supported for FlashMonitor packets.
        /// </summary>
        /// <param name="packet">Packet to be parsed</param>
        /// <returns>Never returns</returns>
        /// <exception cref="InvalidOperationException">Always thrown</exception>
        public override PacketBuilderResultEnum ParsePacket(Packet packet)
        {
            throw new InvalidOperationException("Function ParsePacket is not intended for use with FlashMonitor.");
        }
        public override PacketBuilderResultEnum BuildPacket(Packet packet)
        {
            if (packet == null || !(packet is FlashMonitorRequestPacket))
            {
                throw new ArgumentException("Illegal value of parameter packet");
            }
            // The array reference is shared, not copied, so later changes to SendData also show in
            // RawPacket.
            packet.RawPacket = (packet as FlashMonitorRequestPacket).SendData;
            return PacketBuilderResultEnum.Ok;
        }

    }
}
