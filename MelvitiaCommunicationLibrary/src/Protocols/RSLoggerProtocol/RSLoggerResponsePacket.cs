/*
 * Reply packet for RSLogger that holds the command code, status and data bytes. Debug output shows
 * Data as hyphen-separated hex, or NULL when it is unset.
 */
using System;
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
	public class RSLoggerResponsePacket : RSLoggerPacket
	{
		public byte CommandCode { get; set; }
		public byte Status { get; set; }
		public byte[] Data { get; set; }
		
		public override string ToDebugString ()
		{
			StringBuilder strB = new StringBuilder (base.ToDebugString());
			
			strB.AppendLine (string.Format ("CommandCode: {0}", CommandCode));
			strB.AppendLine (string.Format ("Status: {0}", Status));
			strB.AppendLine (string.Format ("Data: {0}", Data != null ? BitConverter.ToString (Data) : "NULL"));
			
			return strB.ToString ();
		}
	}
}
