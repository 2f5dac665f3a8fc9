/*
 * Pairs the bytes to send with a description of the reply: an optional prefix the reply must start
 * with and the total number of bytes to read. It also carries a spin-wait option that makes the
 * receive step wait instead of reading. AfterSendHandler copies these settings to the response
 * through SetFromRequest.
 */
using System;
using System.Text;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
    /// <summary>
    /// Represents request object of FlashMonitorProtocol
    /// </summary>
    public class FlashMonitorProtocolRequest : Request
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlashMonitorProtocolRequest"/> class.
        /// </summary>
        public FlashMonitorProtocolRequest(byte[] sendData, byte[] expectedReceiveDataPrefix, int expectedReceiveDataLength)
        {
            this.Packet = new FlashMonitorRequestPacket() { SendData = sendData};
            this.ExpectedReceiveDataPrefix = expectedReceiveDataPrefix;
            this.ExpectedReceiveDataLength = expectedReceiveDataLength;
        }

        /// <summary>
        /// Gets request packet
        /// </summary>
        public FlashMonitorRequestPacket Packet { get; private set; }

        /// <summary>
        /// A null prefix skips the byte comparison; otherwise each leading reply byte must match.
        /// </summary>
        public byte[] ExpectedReceiveDataPrefix { get; set; }
        /// <summary>
        /// Total reply bytes, prefix included; 0 means no reply is read.
        /// </summary>
        public int ExpectedReceiveDataLength { get; set; }
        public bool SpinwaitInsteadOfCheckingResponse { get; set; }
        /// <summary>
        /// Held in a byte, so the wait can be at most 255 milliseconds.
        /// </summary>
        public byte SpinwaitMiliseconds { get; set; }

        public override string ToDebugString()
        {
            // ExpectedReceiveDataLength and the spin-wait settings are not included in this text.
            StringBuilder buffer = new StringBuilder("Packet:").AppendLine();
            buffer.AppendLine(string.Format("ExpectedReceiveData: {0}", ExpectedReceiveDataPrefix != null ? BitConverter.ToString(ExpectedReceiveDataPrefix) : "NULL"));
            this.Packet.ToDebugString().AppendWithIndent(buffer);

            return buffer.ToString();
        }
    }
}
