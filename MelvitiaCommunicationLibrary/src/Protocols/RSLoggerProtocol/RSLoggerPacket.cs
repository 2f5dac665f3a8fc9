/*
 * Abstract packet base shared by the RSLogger request and response packets.
 */
namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
	public abstract class RSLoggerPacket : Packet
	{
		protected RSLoggerPacket ()
		{
		}

	}
}
