/*
 * Carries the reply expectations for one FlashMonitor exchange, plus the packet whose RawPacket
 * takes the bytes read. The expectation properties are internal and get their values from
 * SetFromRequest, which FlashMonitorProtocol.AfterSendHandler calls after sending. InternalReceive
 * then checks the spin-wait flag first and the length second. Only after both does it read and
 * compare the prefix.
 */
using System;
using System.Text;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
    /// <summary>
    /// Represents response object of FlashMonitorProtocol
    /// </summary>
    public class FlashMonitorProtocolResponse : Response
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlashMonitorProtocolResponse"/> class.
        /// </summary>
        public FlashMonitorProtocolResponse()
        {
            this.Packet = new FlashMonitorResponsePacket();

            // Error-response checking and both repeat-attempt flags are off for this protocol. The
            // code list is null here rather than an empty array.
            this.PerformErrorResponseCheck = false;
            this.RepeatAttemptIfErrorResponseDetected = false;
            this.ErrorResponseRepeatForResponseCodes = null;
            this.RepeatAttemptIfUnexpectedResponseDetected = false;
        }

        /// <summary>
        /// Gets response packet
        /// </summary>
        public FlashMonitorResponsePacket Packet { get; private set; }

        /// <summary>
        /// The prefix is compared byte by byte against the first bytes read; null disables the
        /// comparison.
        /// </summary>
        internal byte[] ExpectedReceiveDataPrefix { get; set; }
        internal int ExpectedReceiveDataLength { get; set; }
        /// <summary>
        /// When true, InternalReceive only waits SpinwaitMiliseconds and reads nothing.
        /// </summary>
        internal bool SpinwaitInsteadOfCheckingResponse { get; set; }
        internal byte SpinwaitMiliseconds { get; set; }

        public override string ToDebugString()
        {
            StringBuilder buffer = new StringBuilder(base.ToDebugString());
            // Only the prefix is logged; the expected length and spin-wait settings are not.
            buffer.AppendLine(string.Format("ExpectedReceiveData: {0}", ExpectedReceiveDataPrefix != null ? BitConverter.ToString(ExpectedReceiveDataPrefix) : "NULL"));
            buffer.AppendLine("Packet:").AppendLine();
            this.Packet.ToDebugString().AppendWithIndent(buffer);

            return buffer.ToString();
        }

        /// <summary>
        /// Copies every receive setting from the request, including the spin-wait settings.
        /// </summary>
        public void SetFromRequest(FlashMonitorProtocolRequest req)
        {
            // Array references are copied, so request and response share the same prefix array.
            ExpectedReceiveDataPrefix = req.ExpectedReceiveDataPrefix;
            ExpectedReceiveDataLength = req.ExpectedReceiveDataLength;
            SpinwaitInsteadOfCheckingResponse = req.SpinwaitInsteadOfCheckingResponse;
            SpinwaitMiliseconds = req.SpinwaitMiliseconds;
        }
    }
}
