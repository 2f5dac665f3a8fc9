/*
 * Wraps one XPortFlash request, building its packet from the job, area, data, version and
 * reset-after-write flag. ToDebugString prints the packet indented under a "Packet:" line.
 */
using System;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;

namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol
{
	public class XPortFlashProtocolRequest : Request
	{
		public XPortFlashProtocolRequest(Job job, AreaEnum area, byte[] data, VersionEnum version, bool resetAfterWriteRequested) : base()
        {
            // Data is stored as given. Its length is checked only when the builder handles a WRITE
            // job.
            Packet = new XPortFlashRequestPacket() { Job = job, Area = area, Data = data, Version = version, ResetAfterWriteRequested = resetAfterWriteRequested };
		}
		
		public XPortFlashRequestPacket Packet { get; private set; }

		#region implemented abstract members of Request
		
		public override string ToDebugString ()
		{
			var strB = new System.Text.StringBuilder ("Packet:").AppendLine ();
			Melvitia.StringUtils.StringHelper.AppendWithIndent (Packet.ToDebugString (), strB);

			return strB.ToString ();
		}
		
		#endregion
	}
}
