/*
 * Defines the packet for the numbered variant, which adds a PacketNumber byte to the base fields.
 * It also defines the builder subclass that writes and reads that number at raw byte 1 when the
 * shared builder formats or parses a frame.
 */
using System;
using System.Text;
using Melvitia.Utils.CalcUtils;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    public class BeltevoProtocolWithPNPacket : BeltevoProtocolPacket
    {
        public Byte PacketNumber { get; set; }

        public BeltevoProtocolWithPNPacket(byte sender, byte commandCode, byte[] subAddress, byte[] data)
            : base(sender, commandCode, subAddress, data)
        {

        }

        public BeltevoProtocolWithPNPacket()
            : base()
        {

        }

        /// <summary>
        /// One field per line; Data prints as "empty" when it has no bytes and as "null" when it is
        /// missing.
        /// </summary>
        public override string ToString()
        {
            return String.Format(
                "ExpectedPacketLength: {0}\n" + 
                "Sender: {1}\n" + 
                "PacketNumber: {2}\n" + 
                "CommandCode:{3}\n" +
                "SubAddress: {4}\n" +
                "Data:{5}\n",
                ExpectedPacketLength,
                Sender, PacketNumber,
                CommandCode, BitConverter.ToString(SubAddress),
                Data != null ? (Data.Length > 0 ? BitConverter.ToString(Data) : "empty") : "null");
        }

        public override string ToDebugString()
        {
            StringBuilder str = new StringBuilder(base.ToDebugString());
            str.AppendLine(String.Format("PacketNumber: {0}", PacketNumber));
            return str.ToString();
        }
    }

	public class BeltevoProtocolsWithPNPacketBuilder : BeltevoProtocolsPacketBuilder
	{
		/// <summary>
		/// Called while parsing, with the value of raw byte 1; any other packet type is rejected
		/// with ArgumentException.
		/// </summary>
		protected override void SetSecondByte(BeltevoProtocolPacket packet, byte value)
		{
			if (!(packet is BeltevoProtocolWithPNPacket))
			{
				throw new ArgumentException();
			}

			((BeltevoProtocolWithPNPacket)packet).PacketNumber = value;
		}

		/// <summary>
		/// Called while building, to fill raw byte 1 with the number that InternalSend stamped
		/// beforehand.
		/// </summary>
		protected override byte GetSecondByte(BeltevoProtocolPacket packet)
		{
			if (!(packet is BeltevoProtocolWithPNPacket))
			{
				throw new ArgumentException();
			}

			return ((BeltevoProtocolWithPNPacket)packet).PacketNumber;
		}
	}
}
