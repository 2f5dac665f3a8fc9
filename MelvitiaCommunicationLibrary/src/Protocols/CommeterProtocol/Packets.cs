/*
 * Holds the field values of Commeter request and reply packets and renders them as text for the
 * communication log. CommeterPacketBuilder lays the request fields out into RawPacket.
 * CommeterProtocol.InternalReceive fills the reply fields one by one as bytes arrive, then checks
 * them against the checksum.
 */
using System;
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
    /// <summary>
    /// Represents Commeter protocol packet
    /// </summary>
    public abstract class CommeterPacket : Packet
    {
        protected CommeterPacket() : base()
        {
        }
    }

    /// <summary>
    /// Represents Commeter protocol request packet
    /// </summary>
    public class CommeterRequestPacket : CommeterPacket
    {
        /// <summary>
        /// Selects the frame length from Consts.REQ_CMD_LENS and which of the fields below are
        /// written.
        /// </summary>
        public byte CommandCode { get; set; }
        public byte AddrH { get; set; }
        public byte AddrL { get; set; }
        public byte Register { get; set; }
        public byte Data { get; set; }
        
        public override string ToDebugString()
        {
            StringBuilder buffer = new StringBuilder(base.ToDebugString()).AppendLine();
            buffer.AppendLine(string.Format("CommandCode: {0}", CommandCode));
            buffer.AppendLine(string.Format("AddrH: {0}", AddrH));
            buffer.AppendLine(string.Format("AddrL: {0}", AddrL));
            buffer.AppendLine(string.Format("Register: {0}", Register));
            buffer.AppendLine(string.Format("Data: {0}", Data));

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Represents Commeter protocol response packet
    /// </summary>
    public class CommeterResponsePacket : CommeterPacket
    {
        public byte CommandCode { get; set; }
        /// <summary>
        /// The received length byte, accepted only when it equals the table frame length minus 2.
        /// </summary>
        public byte Byte2 { get; set; }
        /// <summary>
        /// Stays null until a reply whose frame length exceeds 3 is read. Command 7 reuses its
        /// first byte for the second frame.
        /// </summary>
        public byte[] Data { get; set; }

        public override string ToDebugString()
        {
            StringBuilder buffer = new StringBuilder(base.ToDebugString());
            buffer.AppendLine(string.Format("CommandCode: {0}", CommandCode));
            buffer.AppendLine(string.Format("Byte2: {0}", Byte2));
            // A null Data prints as NULL; otherwise BitConverter gives hyphenated hex pairs such
            // as 01-0A.
            buffer.AppendLine(string.Format("Data: {0}",
                                  Data != null
                                      ? BitConverter.ToString(Data)
                                      : "NULL"));

            return buffer.ToString();
        }
    }
}
