/*
 * Defines the FlashMonitor packet types, which carry only raw bytes. The request keeps the
 * caller's SendData, which FlashMonitorPacketBuilder passes on as RawPacket. The response adds
 * nothing to the base Packet; its bytes sit in RawPacket, which the receive loop allocates and
 * fills.
 */
using System;
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
    /// <summary>
    /// Represents FlashMonitor protocol packet
    /// </summary>
    public abstract class FlashMonitorPacket : Packet
    {
        protected FlashMonitorPacket() : base()
        {
        }
    }

    /// <summary>
    /// Represents FlashMonitor protocol request packet
    /// </summary>
    public class FlashMonitorRequestPacket : FlashMonitorPacket
    {
        public byte[] SendData { get; set; }
        
        public override string ToDebugString()
        {
            StringBuilder buffer = new StringBuilder(base.ToDebugString()).AppendLine();
            // A null SendData prints as NULL; otherwise BitConverter gives hyphenated hex pairs.
            buffer.AppendLine(string.Format("SendData: {0}",
                                            SendData != null
                                                ? BitConverter.ToString(SendData)
                                                : "NULL"));

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Represents FlashMonitor protocol response packet
    /// </summary>
    public class FlashMonitorResponsePacket : FlashMonitorPacket
    {
        public override string ToDebugString()
        {
            return base.ToDebugString();
        }
    }
}
