/*
 * Defines the RS485Address variant of the shared frame format. The protocol class adds nothing to
 * BeltevoProtocol beyond its constructor. The request and response types create MS6_55Packet
 * instances, and the builder places the packet's RS485Address in raw byte 1. Packet numbers and
 * sender matching play no part here.
 */
using System;
using System.IO.Ports;
using Melvitia.CommunicationLibraryCommon.Protocols.C16Protocol.Commands;
using Melvitia.Types;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.Utils.CalcUtils;
using Melvitia.CommunicationLibrary.Configurations;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MS6_55Protocol
{
	/// <summary>
	/// Derives from BeltevoProtocol directly, so it has no packet numbering or the receive logic of
	/// the numbered variant.
	/// </summary>
	public abstract class MS6_55Protocol : BeltevoProtocol
	{
		#region Construction
		public MS6_55Protocol(Communication communication, ProtocolConfigration timeouts)
			: base(communication, timeouts)
		{ }
		#endregion
	}

	/// <summary>
	/// Unlike the numbered requests, here the caller supplies the value for byte 1 directly, as
	/// RS485Address.
	/// </summary>
	public class MS6_55ProtocolRequest : BeltevoProtocolRequest
	{
		public MS6_55ProtocolRequest(byte sender, byte RS485Address, byte commandCode, byte[] subAddress, byte[] data)
		{
			packet = new MS6_55Packet(sender, RS485Address, commandCode, subAddress, data);
		}
	}

	public class MS6_55ProtocolResponse : BeltevoProtocolResponse
	{
		public MS6_55ProtocolResponse()
			:
			base()
		{
			// Starts as an empty packet that the parser fills, including RS485Address from raw
			// byte 1.
			packet = new MS6_55Packet();
		}		
	}

	public class MS6_55Packet : BeltevoProtocolPacket
	{
		#region Packet members
		public Byte RS485Address { get; set; }
		#endregion

		public MS6_55Packet(byte sender, byte RS485Address, byte commandCode, byte[] subAddress, byte[] data)
			: base(sender, commandCode, subAddress, data)
		{
			this.RS485Address = RS485Address;
		}

		public MS6_55Packet()
			: base()
		{
		}

		/// <summary>
		/// Same layout as the numbered packet's summary, with RS485Address in the slot where that
		/// packet shows PacketNumber.
		/// </summary>
		public override string ToString()
		{
			return String.Format(
				"ExpectedPacketLength: {0}\n" +
				"Sender: {1}\n" +
				"RS485Address: {2}\n" +
				"CommandCode:{3}\n" +
				"SubAddress: {4}\n" +
				"Data:{5}\n",
				ExpectedPacketLength,
				Sender, RS485Address,
				CommandCode, BitConverter.ToString(SubAddress),
				Data != null ? (Data.Length > 0 ? BitConverter.ToString(Data) : "empty") : "null");
		}

		public override string ToDebugString()
		{
			System.Text.StringBuilder str = new System.Text.StringBuilder(base.ToDebugString());
			str.AppendLine(String.Format("RS485Address: {0}", RS485Address));
			return str.ToString();
		}
	}

	/// <summary>
	/// Being internal, this class can only be used by code in its own assembly. Passing any packet
	/// other than MS6_55Packet to the byte-1 accessors throws ArgumentException.
	/// </summary>
	internal class MS6_55PacketBuilder : BeltevoProtocolsPacketBuilder
	{
		protected override void SetSecondByte(BeltevoProtocolPacket packet, byte value)
		{
			if (!(packet is MS6_55Packet))
			{
				throw new ArgumentException();
			}

			((MS6_55Packet)packet).RS485Address = value;
		}

		protected override byte GetSecondByte(BeltevoProtocolPacket packet)
		{
			if (!(packet is MS6_55Packet))
			{
				throw new ArgumentException();
			}

			return ((MS6_55Packet)packet).RS485Address;
		}
	}
}
