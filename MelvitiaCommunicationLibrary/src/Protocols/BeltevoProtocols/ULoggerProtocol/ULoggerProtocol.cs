/*
 * Configures the numbered protocol for the uLogger device type. Received frames must carry sender
 * 6, device errors are reported as DevType.uLogger, and only error codes 0x8A and 0x82 allow a
 * repeat.
 */
using System.IO.Ports;
using Melvitia.CommunicationLibraryCommon.Protocols.C16Protocol.Commands;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.Types;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol
{
	public class ULoggerProtocol : BeltevoProtocolWithPN
	{
		public ULoggerProtocol(Communication communication, ProtocolConfigration configuration)
			: base(communication, configuration)
		{ }

		/// <summary>
		/// InternalReceive compares this value with the sender of each received frame.
		/// </summary>
		protected override int GetSender()
		{
			return 6;
		}

		public override DevType DevTypeForDevErrorResponse
		{
			get { return DevType.uLogger; }
		}
	}

	public class ULoggerProtocolRequest : BeltevoProtocolWithPNRequest
	{
		public ULoggerProtocolRequest(byte sender, byte commandCode, byte[] subAddress, byte[] data)
			: base(sender, commandCode, subAddress, data)
		{ }
	}

	public class ULoggerProtocolResponse : BeltevoProtocolWithPNResponse
	{
		public ULoggerProtocolResponse()
			:
			base()
		{
			ErrorResponseRepeatForResponseCodes = new byte[] { 0x8A, 0x82 };
		}

	}
}
