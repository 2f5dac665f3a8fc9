using System;

namespace Melvitia.CommunicationLibrary.Protocols
{
    public abstract class Packet
    {
        protected Packet()
        {
        }

        /// <summary>
        /// The bytes on the line, or for COBS framed packets the decoded frame.
        /// </summary>
        public byte[] RawPacket { get; set; }

        public virtual string ToDebugString()
        {
            return string.Format("RawPacket: {0}", RawPacket != null ? BitConverter.ToString(RawPacket) : "NULL");
        }
    }

    public enum PacketBuilderResultEnum
    {
        Ok,
        /// <summary>
        /// The frame is not complete yet: read more bytes and parse again.
        /// </summary>
        NotAllData,
    }

    public abstract class PacketBuilder
    {
        public abstract PacketBuilderResultEnum BuildPacket(Packet packet);
        public abstract PacketBuilderResultEnum ParsePacket(Packet packet);
    }
}
