/*
 * Holds one RSLogger reply packet, plus the request's command code and Byte3 used to check that
 * reply.
 */
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
	public class RSLoggerProtocolResponse : Response
	{
		/// <summary>
		/// The defaults enable the error-status check and allow repeats after error or unexpected
		/// replies. Error repeats are limited to device code 2.
		/// </summary>
		public RSLoggerProtocolResponse ()
		{
			Packet = new RSLoggerResponsePacket ();
			PerformErrorResponseCheck = true;
			RepeatAttemptIfErrorResponseDetected = true;
			ErrorResponseRepeatForResponseCodes = new byte[] {2};
			RepeatAttemptIfUnexpectedResponseDetected = true;
		}
		
		public RSLoggerResponsePacket Packet { get; private set; }

		public byte RequestCommandCode { get; set; }
		public byte RequestByte3 { get; set; }

		public override string ToDebugString ()
		{
			StringBuilder strB = new StringBuilder (base.ToDebugString());
			strB.AppendLine ("Packet:").AppendLine ();
			Melvitia.StringUtils.StringHelper.AppendWithIndent (Packet.ToDebugString (), strB);
			return strB.ToString ();
		}
	}
}
