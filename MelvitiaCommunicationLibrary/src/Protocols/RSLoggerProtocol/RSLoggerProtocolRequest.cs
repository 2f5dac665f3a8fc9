/*
 * Wraps one RSLogger request: the constructor builds the request packet from a command code and
 * three bytes, and ToDebugString prints it indented under a "Packet:" line.
 */
namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
	public class RSLoggerProtocolRequest : Request
	{
		public RSLoggerProtocolRequest (byte commandCode, byte byte1, byte byte2, byte byte3) : base () {
			Packet = new RSLoggerRequestPacket () {CommandCode = commandCode, Byte1 = byte1, Byte2 = byte2, Byte3 = byte3};
		}
		
		public RSLoggerRequestPacket Packet { get; private set; }

		public override string ToDebugString ()
		{
			var strB = new System.Text.StringBuilder ("Packet:").AppendLine ();
			Melvitia.StringUtils.StringHelper.AppendWithIndent (Packet.ToDebugString (), strB);

			return strB.ToString ();
		}
		
	}
}
