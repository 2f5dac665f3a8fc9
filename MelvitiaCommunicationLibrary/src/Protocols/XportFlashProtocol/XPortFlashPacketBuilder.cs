/*
 * Turns an XPortFlash request packet into raw bytes according to its job. Parsing is not supported
 * and always throws.
 */
using System;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;
using Melvitia.ServiceUtils;

namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol
{
	public class XPortFlashPacketBuilder : PacketBuilder
	{
		public override PacketBuilderResultEnum ParsePacket (Packet packet)
		{
			throw new InvalidOperationException ("Function ParsePacket is not indtended for use with XPortFlash.");
		}

		public override PacketBuilderResultEnum BuildPacket (Packet packet)
		{
			if (packet == null || !(packet is XPortFlashRequestPacket)) {
				throw new ArgumentException ("Illegal value of parameter packet");
			}
			XPortFlashRequestPacket flashPacket = packet as XPortFlashRequestPacket;
			switch (flashPacket.Job) {
				case Job.READ:
					flashPacket.RawPacket = new byte[4];
					Array.Copy (Consts.READ_HEADER_MASK, 0, flashPacket.RawPacket, 0, 4);
					// Keeps the high nibble of the fourth header byte and puts the area number in
					// the low nibble. For example, 0x3F with area number 2 gives 0x32.
					flashPacket.RawPacket [3] = (byte)((flashPacket.RawPacket [3] & 0xf0) | AreaHelper.AreaToNumber (flashPacket.Area));
					// Note: Data are ignored for DEV_READ byte sequence
					break;
				case Job.WRITE:
					// Data must be exactly the area's length from AREA_LENS. The raw packet is the
					// 4-byte header followed by that data.
					if (flashPacket.Data == null) {
						throw new ArgumentException ("Data can not be null");
					}
					if (flashPacket.Data.Length != Consts.AREA_LENS [flashPacket.Area]) {
						throw new ArgumentException ("Illegal data length");
					}
					flashPacket.RawPacket = new byte[4 + Consts.AREA_LENS [flashPacket.Area]];
					Array.Copy (Consts.WRITE_HEADER_MASK, 0, flashPacket.RawPacket, 0, 4);
					Array.Copy (flashPacket.Data, 0, flashPacket.RawPacket, 4, Consts.AREA_LENS [flashPacket.Area]);
					flashPacket.RawPacket [3] = (byte)((flashPacket.RawPacket [3] & 0xf0) | AreaHelper.AreaToNumber (flashPacket.Area));
					// The low nibble of the second byte is 0 when a reset after writing is
					// requested, and 1 otherwise.
					flashPacket.RawPacket [1] = (byte)((flashPacket.RawPacket [1] & 0xf0) | (flashPacket.ResetAfterWriteRequested ? 0x00 : 0x01));
					break;
				case Job.RESET:
					// The raw packet is four header bytes plus the two bytes stored for the
					// packet's version.
					flashPacket.RawPacket = new byte[6];
					Array.Copy (Consts.RESET_HEADER, 0, flashPacket.RawPacket, 0, 4);
					Array.Copy (Consts.RESET_DATA [flashPacket.Version], 0, flashPacket.RawPacket, 4, 2);
					break;
				default:
					throw new NotImplementedException ("XPortFlashPacketBuilder.BuildPacket : unknown Job");
			}
			return PacketBuilderResultEnum.Ok;
		}
	}
}
