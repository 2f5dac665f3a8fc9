/*
 * Reply packet for XPortFlash with header and data byte arrays. Its debug text adds only Data, as
 * hex or NULL, after the base text and a blank line.
 */
using System;
using System.Text;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;

namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol
{
	public class XPortFlashResponsePacket : XPortFlashPacket
	{
		public XPortFlashResponsePacket ()
		{

		}

		public byte[] Header { get; set; }
		
		public byte[] Data { get; set; }
		
		public override string ToDebugString ()
		{
			StringBuilder strB = new StringBuilder (base.ToDebugString ()).AppendLine ();
			
			strB.AppendLine (string.Format ("Data: {0}", Data != null ? BitConverter.ToString (Data) : "NULL"));
			
			return strB.ToString ();
		}
	}
}
