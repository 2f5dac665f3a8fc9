/*
 * Wraps one CommeterRequestPacket built from a command code plus, depending on the constructor, an
 * address pair, an address pair with a data byte, or a register byte. Which fields actually go out
 * is decided by CommeterPacketBuilder from the command code, not by the constructor used. It
 * writes the address for codes 5 and 6, the data byte for 6 and the register for 2.
 */
using System.Text;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
    /// <summary>
    /// Represents request object of CommeterProtocol
    /// </summary>
    public class CommeterProtocolRequest : Request
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommeterProtocolRequest"/> class.
        /// </summary>
        public CommeterProtocolRequest(byte commandCode)
        {
            // Every other constructor chains here first, so Packet is never null and any field not
            // given stays 0.
            this.Packet = new CommeterRequestPacket() { CommandCode = commandCode };
        }
        public CommeterProtocolRequest(byte commandCode, byte addrH, byte addrL)
            : this(commandCode)
        {
            this.Packet.AddrH = addrH;
            this.Packet.AddrL = addrL;
        }
        public CommeterProtocolRequest(byte commandCode, byte addrH, byte addrL, byte data)
            : this(commandCode)
        {
            this.Packet.AddrH = addrH;
            this.Packet.AddrL = addrL;
            this.Packet.Data = data;
        }
        public CommeterProtocolRequest(byte commandCode, byte register)
            : this(commandCode)
        {
            this.Packet.Register = register;
        }

        /// <summary>
        /// Gets request packet
        /// </summary>
        public CommeterRequestPacket Packet { get; private set; }

        /// <summary>
        /// Indents the packet's own debug text under a "Packet:" heading.
        /// </summary>
        public override string ToDebugString()
        {
            StringBuilder buffer = new StringBuilder("Packet:").AppendLine();
            this.Packet.ToDebugString().AppendWithIndent(buffer);

            return buffer.ToString();
        }
    }
}
