/*
 * Holds the reply expectations copied from the request and the packet that receives the reply
 * bytes. MspBootloaderProtocol.InternalReceive reads ExpectedReceiveDataLength bytes into
 * Packet.RawPacket, comparing the leading ones with ExpectedReceiveDataPrefix when it is set.
 */
using System;
using System.Text;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol
{
    /// <summary>
    /// Represents response object of MspBootloaderProtocol
    /// </summary>
    public class MspBootloaderProtocolResponse : Response
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MspBootloaderProtocolResponse"/> class.
        /// </summary>
        public MspBootloaderProtocolResponse()
        {
            this.Packet = new MspBootloaderResponsePacket();

            // Error-response checking and both repeat-attempt flags are off; the code list is null
            // rather than empty.
            this.PerformErrorResponseCheck = false;
            this.RepeatAttemptIfErrorResponseDetected = false;
            this.ErrorResponseRepeatForResponseCodes = null;
            this.RepeatAttemptIfUnexpectedResponseDetected = false;
        }

        /// <summary>
        /// Gets response packet
        /// </summary>
        public MspBootloaderResponsePacket Packet { get; private set; }

        /// <summary>
        /// Set by AfterSendHandler from the request; null turns the prefix comparison off.
        /// </summary>
        public byte[] ExpectedReceiveDataPrefix { get; set; }
        /// <summary>
        /// Length 0 makes InternalReceive return without reading or allocating.
        /// </summary>
        public int ExpectedReceiveDataLength { get; set; }

        public override string ToDebugString()
        {
            StringBuilder buffer = new StringBuilder(base.ToDebugString());
            buffer.AppendLine(string.Format("ExpectedReceiveData: {0}", ExpectedReceiveDataPrefix != null ? BitConverter.ToString(ExpectedReceiveDataPrefix) : "NULL"));
            buffer.AppendLine("Packet:").AppendLine();
            this.Packet.ToDebugString().AppendWithIndent(buffer);

            return buffer.ToString();
        }
    }
}
