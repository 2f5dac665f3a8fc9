/*
 * Builder for the MSP bootloader exchange that does no framing. Building copies the request's
 * SendData into RawPacket as is, and parsing is always refused.
 */
using System;

using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary.Configurations;

namespace Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol
{
	public class MspBootloaderPacketBuilder : PacketBuilder
	{
		public override PacketBuilderResultEnum ParsePacket(Packet packet)
		{
			throw new System.InvalidOperationException("Function ParsePacket is not indtended for use with MspBootloader.");
		}

		public override PacketBuilderResultEnum BuildPacket(Packet packet)
		{
			if ((packet == null) || (!(packet is MspBootloaderRequestPacket)))
				throw new System.ArgumentException("Illegal value of parameter packet");

			// No header, CRC or COBS encoding is added; RawPacket refers to the same array as
			// SendData.
			packet.RawPacket = (packet as MspBootloaderRequestPacket).SendData;
			return PacketBuilderResultEnum.Ok;
		}
	}
}
