/*
 * Request packet for RSLogger: a command code and three parameter bytes. ToDebugString lists them
 * in that order after the base debug text and a blank line.
 */
namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
	public class RSLoggerRequestPacket : RSLoggerPacket
	{
		public RSLoggerRequestPacket ()
		{
		}

		public byte CommandCode { get; set; }
		public byte Byte1 { get; set; }
		public byte Byte2 { get; set; }
		public byte Byte3 { get; set; }

		
		public override string ToDebugString ()
		{
			var strB = new System.Text.StringBuilder (base.ToDebugString ()).AppendLine ();
			
			strB.AppendLine (string.Format ("CommandCode: {0}", CommandCode));
			strB.AppendLine (string.Format ("Byte1: {0}", Byte1));
			strB.AppendLine (string.Format ("Byte2: {0}", Byte2));
			strB.AppendLine (string.Format ("Byte3: {0}", Byte3));
			
			return strB.ToString ();
		}
	}
}
