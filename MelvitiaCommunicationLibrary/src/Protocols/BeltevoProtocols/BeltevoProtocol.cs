/*
 * Provides the Beltevo layer over the generic protocol types. It has an abstract protocol that
 * hands its link and configuration to the base class, abstract request and response wrappers that
 * each carry one BeltevoProtocolPacket, and the abstract packet itself. Subclasses of the request
 * and response set the protected packet field, and the public Packet properties only read it. Both
 * wrappers render their debug text as a "Packet:" line followed by the packet's own debug text,
 * indented.
 */
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    /// <summary>
    /// Base for Beltevo protocols; it only passes the communication link and configuration on.
    /// </summary>
    public abstract class BeltevoProtocol : Protocol
    {
        public BeltevoProtocol(Communication communication, ProtocolConfigration timeouts)
            : base(communication, timeouts)
        {
        }
    }

    public abstract class BeltevoProtocolRequest : Request
    {
        /// <summary>
        /// Set by derived requests. ToDebugString dereferences it, so it must be assigned before
        /// debug output is requested.
        /// </summary>
        protected BeltevoProtocolPacket packet;
        public BeltevoProtocolPacket Packet
        {
            get
            {
                return packet;
            }
        }

        public override string ToDebugString()
        {
            var strB = new System.Text.StringBuilder("Packet:").AppendLine();
            Melvitia.StringUtils.StringHelper.AppendWithIndent(packet.ToDebugString(), strB);

            return strB.ToString();
        }
        
    }

    public abstract class BeltevoProtocolResponse : Response
    {
        /// <summary>
        /// Same contract as the request field: derived responses fill it, and Packet and
        /// ToDebugString read it.
        /// </summary>
        protected BeltevoProtocolPacket packet;

        public BeltevoProtocolResponse() : base()
        { }

        public BeltevoProtocolPacket Packet
        {
            get
            {
                return packet;
            }
        }

        public override string ToDebugString()
        {
            var strB = new System.Text.StringBuilder("Packet:").AppendLine();
            Melvitia.StringUtils.StringHelper.AppendWithIndent(packet.ToDebugString(), strB);

            return strB.ToString();
        }
    }

    public abstract class BeltevoProtocolPacket : Melvitia.CommunicationLibrary.Protocols.Packet
    {
        byte[] subAddress;

        /// <summary>
        /// A null subAddress becomes four zero bytes and null data becomes an empty array. Any
        /// non-null subAddress whose length is not 4 is rejected. The subAddress array is stored as
        /// passed, not copied.
        /// </summary>
        public BeltevoProtocolPacket(byte sender, byte commandCode, byte[] subAddress, byte[] data)
        {
            if (subAddress == null) subAddress = new byte[4];
            if (data == null) data = new byte[0];
            if (subAddress.Length != 4) throw new System.ArgumentOutOfRangeException("Array length of parameter subAdrress must be 4.");

            Sender = sender;
            CommandCode = commandCode;
            this.subAddress = subAddress;
            Data = data;
        }

        /// <summary>
        /// Starts with a four-byte zero sub-address and empty data, so SubAddress and Data are not
        /// null right after construction.
        /// </summary>
        public BeltevoProtocolPacket()
			: base()
        {
            subAddress = new byte[4];
            Data = new byte[0];
        }

        public byte[] CobsEncodedRawPacket { get; set; }

        public byte Sender { get; set; }

        public byte CommandCode { get; set; }

        /// <summary>
        /// Returns the stored array itself, so callers can change its bytes but cannot replace the
        /// array.
        /// </summary>
        public byte[] SubAddress { get { return subAddress; } }

        public byte[] Data { get; set; }

        public int ExpectedPacketLength { get; set; }

        public override string ToDebugString()
        {
            System.Text.StringBuilder strB = new System.Text.StringBuilder(base.ToDebugString());
            strB.AppendLine(string.Format("CobsEncodedRawPacket: {0}", CobsEncodedRawPacket != null ? System.BitConverter.ToString(CobsEncodedRawPacket) : "NULL"));
            strB.AppendLine(string.Format("CobsEncodedRawPacket.Length: {0}", CobsEncodedRawPacket != null ? CobsEncodedRawPacket.Length.ToString() : "NULL"));
            strB.AppendLine(string.Format("Sender: {0}", Sender));
            strB.AppendLine(string.Format("CommandCode: {0}", CommandCode));
            strB.AppendLine(string.Format("subAddress: {0}", subAddress != null ? System.BitConverter.ToString(subAddress) : "NULL"));
            strB.AppendLine(string.Format("Data: {0}", Data != null ? System.BitConverter.ToString(Data) : "NULL"));
            return strB.ToString();
        }
    }
}
