/*
 * Request packet for XPortFlash carrying the job, target area, reset-after-write flag, version and
 * data that XPortFlashPacketBuilder turns into raw bytes. ToDebugString lists them after the base
 * text and a blank line, showing Data as hex or NULL.
 */
using System;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;

namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol
{
	public class XPortFlashRequestPacket : XPortFlashPacket
	{
		public XPortFlashRequestPacket ()
		{

		}

        public Job Job { get; set; }
        public AreaEnum Area { get; set; }
        public bool ResetAfterWriteRequested { get; set; }
        public VersionEnum Version { get; set; }
        public byte[] Data { get; set; }
		
		public override string ToDebugString ()
		{
            var strB = new System.Text.StringBuilder(base.ToDebugString()).AppendLine();

            strB.AppendLine(string.Format("Job: {0}", Job));
            strB.AppendLine(string.Format("Area: {0}", Area));
            strB.AppendLine(string.Format("ResetAfterWrite: {0}", ResetAfterWriteRequested));
            strB.AppendLine(string.Format("Version: {0}", Version));
            strB.AppendLine(string.Format("Data: {0}", Data != null ? BitConverter.ToString(Data) : "NULL"));

			return strB.ToString ();
		}
	}
}
