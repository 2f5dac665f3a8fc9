/*
 * Formats and parses the shared frame layout. Raw byte 0 is the sender and byte 1 a field chosen
 * by the subclass; byte 2 is the command code, bytes 3 to 6 the sub-address and bytes 7 and 8 the
 * big-endian data length. The data follows, then a big-endian CRC-16 over everything before it.
 * Building checks the fields, lays out the bytes, appends the CRC and COBS-encodes the result with
 * a leading frame-detect byte, and parsing reverses these steps. GetDataLength gives the frame
 * size from the first encoded bytes, and subclasses decide the meaning of byte 1 through
 * SetSecondByte and GetSecondByte.
 */
using System;
using System.Linq;
using System.Text;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Utils.CalcUtils;
using Melvitia.UsbHid;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    public abstract class BeltevoProtocolsPacketBuilder : PacketBuilder
    {
		public const double factorCobsCoding = 1.5;

        protected abstract void SetSecondByte(BeltevoProtocolPacket packet, byte value);
        protected abstract byte GetSecondByte(BeltevoProtocolPacket packet);

		/// <summary>
		/// Vrací délku datové části telegramu.
		/// </summary>
		/// <param name="partOfPacket">Alespoň jedenáct počátečních bytů surového telegramu. Tato metoda převezme 
		/// zakódovat celý telegram nebo jeho první část s nejméně jedenácti bytovou COBS kódovanou posloupností. Z toho se zjistí délka datové části.
		/// </param>
		/// <returns>Délka ve dvou bytech v integerové reprezentaci</returns>
		/// <exception cref="Melvitia.Exceptions.DevComm.DevCommException">Nepodařilo se dekódovat COBS.</exception>
		public int GetDataLength(byte[] partOfPacket)
		{
			if (partOfPacket.Length < 11)
			{
				throw new ArgumentException("partOfPacket length must be 11 or more bytes.");
			}

			byte[] decodedPartOfPacket = null;
			try
			{
				// Decoding starts at index 1 to skip the frame-detect byte. A frame-detect value
				// found inside the bytes maps to CobsDecodeFoundFrameDetect.
				COBSCodec.Decode(partOfPacket, 1, (uint)(partOfPacket.Length - 1), out decodedPartOfPacket);
			}
			catch (CobsDecodeFrameDetectFoundException)
			{
				throw DevCommException.Create(DevCommErrorEnum.CobsDecodeFoundFrameDetect);
			}
			catch (Exception ex)
			{
				throw DevCommException.Create(ex, DevCommErrorEnum.CobsDecodeUnknownError);
			}

			// Nine decoded bytes reach the end of the length field at index 8. A shorter result
			// throws a plain Exception, which InternalReceive wraps as GetDataLengthFailed.
			if(decodedPartOfPacket.Length < 9)
			{
				throw new Exception("Short input data, check after decoding by cobs.");
			}

			byte[] dataLengthInBytes = new byte[2];
			Array.Copy(decodedPartOfPacket, 7, dataLengthInBytes, 0, 2);

			// The length is big-endian on the wire, so bytes 0x01 0x02 give 258 on any host; the
			// reversal is needed only on little-endian machines.
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(dataLengthInBytes);
			}

			return BitConverter.ToUInt16(dataLengthInBytes, 0);
		}

        private PacketBuilderResultEnum ParsePacket(BeltevoProtocolPacket packet)
        {
			if(packet.CobsEncodedRawPacket.Length < 12)
				throw new ArgumentException("Argument must not be less than 11", "Length of packet");

			try
			{
				packet.RawPacket = COBSCodec.DecodePacket(packet.CobsEncodedRawPacket);
			}
			catch (CobsDecodeFrameDetectFoundException)
			{
				throw DevCommException.Create(DevCommErrorEnum.CobsDecodeFoundFrameDetect);
			}
			catch (Exception ex)
			{
				throw DevCommException.Create(ex, DevCommErrorEnum.CobsDecodeUnknownError);
			}

			byte[] rawPacket = packet.RawPacket;

			// NotAllData is the only result other than Ok, and it is what keeps InternalReceive
			// appending bytes; every other failure throws.
			if (rawPacket.Length < packet.ExpectedPacketLength)
			{
				return PacketBuilderResultEnum.NotAllData;
			}

			// The CRC covers every byte except the last two, which hold the received CRC high byte
			// first. A mismatch throws CrcMissmatch.
			ushort calcCrc = Crc16.CalcCRC16(rawPacket, 0, rawPacket.Length - 2);
			byte[] crcxInBytes = new byte[2];
			Array.Copy(rawPacket, rawPacket.Length - 2, crcxInBytes, 0, 2);

			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(crcxInBytes);
			}

			if (calcCrc != BitConverter.ToUInt16(crcxInBytes, 0))
			{
				throw DevCommException.Create(DevCommErrorEnum.CrcMissmatch);
			}

			packet.Sender = rawPacket[0];
			SetSecondByte(packet, rawPacket[1]);
			packet.CommandCode = rawPacket[2];
			// Copies into the packet's existing SubAddress array, which must therefore already
			// hold at least four elements.
			Array.Copy(rawPacket, 3, packet.SubAddress, 0, 4);

			byte[] dataLengthInBytes = new byte[2];
			Array.Copy(rawPacket, 7, dataLengthInBytes, 0, 2);

			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(dataLengthInBytes);
			}

			int dataLength = BitConverter.ToUInt16(dataLengthInBytes, 0);

			// The data length comes from the header, not from the buffer size. If the buffer is
			// shorter than 9 plus that length, Array.Copy throws, and InternalReceive's parse
			// wrapper reports this as PacketParseFailed.
			packet.Data = new byte[dataLength];
			Array.Copy(rawPacket, 9, packet.Data, 0, dataLength);

			return PacketBuilderResultEnum.Ok;
		}

        public override PacketBuilderResultEnum ParsePacket(Packet packet)
        {
			if ((packet == null) || (!(packet is BeltevoProtocolPacket)))
			{
				throw new System.ArgumentException("Illegal value of parameter packet");
			}

			return ParsePacket((BeltevoProtocolPacket)packet);
        }

		private PacketBuilderResultEnum BuildPacket(BeltevoProtocolPacket packet)
		{
			if(!Consts.ALLOWED_SENDER_REQUEST_VALUES.Contains(packet.Sender))
				throw new System.ArgumentException("Illegal sender value.");

			if (packet.SubAddress.Length != 4)
				throw new System.ArgumentException("Illegal address size.");

			// A null data array is replaced so that a request with no data encodes a length of
			// zero.
			if (packet.Data == null)
			{
				packet.Data = new byte[0];
			}

			if ((packet.Data.Length) > 65535)
				throw new System.ArgumentException("Illegal length of data (2 bytes address length).");

			if ((packet.Data.Length) > 64)
				throw new System.ArgumentException("Illegal length of request data.");

			byte[] dataLengthInBytes = new byte[2];
			dataLengthInBytes = BitConverter.GetBytes((ushort)packet.Data.Length);
				
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(dataLengthInBytes);
			}

			// Example: three data bytes give a 14-byte raw packet, with length bytes 0x00 0x03 at
			// indices 7 and 8 and the CRC at indices 12 and 13.
			packet.RawPacket = new byte[9 + packet.Data.Length + 2];
			byte[] rawPacket = packet.RawPacket;

			rawPacket[0] = packet.Sender;
			rawPacket[1] = GetSecondByte(packet);
			rawPacket[2] = packet.CommandCode;
			Array.Copy(packet.SubAddress, 0, rawPacket, 3, packet.SubAddress.Length);
			rawPacket[7] = dataLengthInBytes[0];
			rawPacket[8] = dataLengthInBytes[1];

			Array.Copy(packet.Data, 0, rawPacket, 9, packet.Data.Length);
			
			byte[] crcxInBytes = BitConverter.GetBytes(Crc16.CalcCRC16(rawPacket, 0, rawPacket.Length - 2));

			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(crcxInBytes);
			}

			Array.Copy(crcxInBytes, 0, rawPacket, rawPacket.Length - 2, 2);

			try
			{
				packet.CobsEncodedRawPacket = COBSCodec.EncodeAndPrependFrameDetect(rawPacket);
			}
			catch (Exception ex)
			{
				throw DevCommException.Create(ex, DevCommErrorEnum.CobsEncodingFailed);
			}

			return PacketBuilderResultEnum.Ok;
		}

		public override PacketBuilderResultEnum BuildPacket(Packet packet)
		{
			if ((packet == null) || (!(packet is BeltevoProtocolPacket)))
			{
				throw new System.ArgumentException("Illegal value of parameter packet");
			}

			return BuildPacket((BeltevoProtocolPacket)packet);
		}
    }
}
