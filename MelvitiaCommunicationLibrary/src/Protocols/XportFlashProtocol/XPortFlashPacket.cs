/*
 * Abstract packet base for the XPortFlash request and response packets.
 */
namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol
{
	public abstract class XPortFlashPacket : Packet
	{
		protected XPortFlashPacket ()
		{
		}
	}
}
