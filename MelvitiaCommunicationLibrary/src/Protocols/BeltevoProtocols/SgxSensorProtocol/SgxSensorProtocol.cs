/*
 * Configures the numbered protocol for the SgxSensor device type, with sender 10 and the error
 * codes 0x8A and 0x82 as the only ones that allow a repeat. Its error check repeats the base steps
 * but passes DevType.SgxSensor directly, which matches what DevTypeForDevErrorResponse returns
 * here.
 */
using System;
using System.IO.Ports;
using Melvitia.CommunicationLibraryCommon.Protocols.C16Protocol.Commands;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.Types;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol
{
	public class SgxSensorProtocol : BeltevoProtocolWithPN
	{
		public SgxSensorProtocol(Communication communication, ProtocolConfigration configuration)
			: base(communication, configuration)
        { }

        /// <summary>
        /// Skips the check when the response opts out; otherwise it turns a one-byte error frame
        /// into a device error exception.
        /// </summary>
        public override void CheckDeviceResponsedError(Response response)
        {
			if (!response.PerformErrorResponseCheck)
			{
				return;
			}

			if (!(response is BeltevoProtocolWithPNResponse))
				throw new ArgumentException("BeltevoProtocolWithPN.CheckIfResponseIsError parameter response must be of type BeltevoProtocolWithPNResponse.");

            BeltevoProtocolWithPNResponse casted = (BeltevoProtocolWithPNResponse)response;

            if (BeltevoProtocolWithPN.IsErrorResponse(casted))
            {
				throw DevCommException.CreateErrorResponse(BeltevoProtocolWithPN.GetError(casted), DevType.SgxSensor);
            }
        }

		protected override int GetSender()
		{
			// InternalReceive discards frames from any other sender.
			return 10;
		}

		public override DevType DevTypeForDevErrorResponse
		{
			get { return DevType.SgxSensor; }
		}
	}

	public class SgxSensorProtocolRequest : BeltevoProtocolWithPNRequest
	{
		public SgxSensorProtocolRequest(byte sender, byte commandCode, byte[] subAddress, byte[] data)
			: base(sender, commandCode, subAddress, data)
		{ }
	}

	public class SgxSensorProtocolResponse : BeltevoProtocolWithPNResponse
	{
		public SgxSensorProtocolResponse()
			:
			base()
		{
			// Only errors 0x8A and 0x82 let a failed exchange be repeated.
			ErrorResponseRepeatForResponseCodes = new byte[] { 0x8A, 0x82 };
		}
	}
}
