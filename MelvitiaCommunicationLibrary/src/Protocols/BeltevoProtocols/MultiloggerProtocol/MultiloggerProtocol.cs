/*
 * Configures the numbered protocol for the Multilogger device type. The protocol supplies the
 * sender value that received frames must carry and the device type used in error reports. The
 * request carries a read-only command-group tag, and the response sets the device error codes that
 * permit a repeat.
 */
using System;
using System.IO.Ports;
using Melvitia.CommunicationLibraryCommon.Protocols.C16Protocol.Commands;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.UsbHid;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.Types;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol
{
	public class MultiloggerProtocol : BeltevoProtocolWithPN
	{
		public MultiloggerProtocol(Communication communication, ProtocolConfigration configuration)
			: base(communication, configuration)
		{ }

		public override DevType DevTypeForDevErrorResponse
		{
			get { return DevType.Multilogger; }
		}

		/// <summary>
		/// InternalReceive discards any received frame whose sender is not 4 as unexpected.
		/// </summary>
		protected override int GetSender()
		{
			return 4;
		}
	}

	public class MultiloggerProtocolRequest : BeltevoProtocolWithPNRequest
	{
		#region CmdGroup
		/// <summary>
		/// Set only by the constructor and exposed read-only through CmdGroup; it is also written
		/// to the debug output.
		/// </summary>
		private MultiloggerProtocolCmdGroupEnum cmdGroup;

		public MultiloggerProtocolCmdGroupEnum CmdGroup
		{
			get { return cmdGroup; }
		}        
		#endregion

        public MultiloggerProtocolRequest(byte sender, byte commandCode, byte[] subAddress, byte[] data, MultiloggerProtocolCmdGroupEnum cmdGroup)
			: base(sender, commandCode, subAddress, data)
        {
            this.cmdGroup = cmdGroup;
        }

        public override string ToDebugString()
        {
			System.Text.StringBuilder str = new System.Text.StringBuilder(base.ToDebugString());
            str.AppendLine(String.Format("cmdGroup: {0}", cmdGroup));
            return str.ToString();
        }
	}

	public class MultiloggerProtocolResponse : BeltevoProtocolWithPNResponse
	{
		public MultiloggerProtocolResponse()
			: base()
		{
			// Only device errors 0x8A and 0x82 allow a repeat. Because the list is not empty,
			// CanRepeatAfterDeviceRespondedError no longer repeats on any other code.
			ErrorResponseRepeatForResponseCodes = new byte[] { 0x8A, 0x82 };
		}
	}
}
