/*
 * Defines the bootloader packet types, which carry only raw bytes. The request holds the caller's
 * SendData, while the response adds nothing to the base Packet and keeps the received bytes in
 * RawPacket.
 */
using System;
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol
{
    /// <summary>
    /// Represents MspBootloader protocol packet
    /// </summary>
    public abstract class MspBootloaderPacket : Packet
    {
        protected MspBootloaderPacket() : base()
        {
        }
    }

    /// <summary>
    /// Represents MspBootloader protocol request packet
    /// </summary>
    public class MspBootloaderRequestPacket : MspBootloaderPacket
    {
        public byte[] SendData { get; set; }
        
        public override string ToDebugString()
        {
            StringBuilder buffer = new StringBuilder(base.ToDebugString()).AppendLine();
            // A null SendData prints as NULL; otherwise BitConverter gives hyphenated hex pairs.
            buffer.AppendLine(string.Format("SendData: {0}", SendData != null ? BitConverter.ToString(SendData) : "NULL"));

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Represents MspBootloader protocol response packet
    /// </summary>
    public class MspBootloaderResponsePacket : MspBootloaderPacket
    {
        public override string ToDebugString()
        {
            return base.ToDebugString();
        }
    }
}
