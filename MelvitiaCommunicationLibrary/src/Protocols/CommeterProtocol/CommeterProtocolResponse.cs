using System.Text;
using Melvitia.CommunicationLibraryCommon.Protocols.CommeterProtocol;
using Melvitia.ServiceUtils;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
    /// <summary>
    /// Represents response object of CommeterProtocol
    /// </summary>
    public class CommeterProtocolResponse : Response
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommeterProtocolResponse"/> class.
        /// </summary>
        public CommeterProtocolResponse()
        {
            this.Packet = new CommeterResponsePacket();

            // Error-code checks are off, but a reply that doesn't match triggers another attempt.
            this.PerformErrorResponseCheck = false;
            this.RepeatAttemptIfErrorResponseDetected = false;
            // An empty array, not null, so the base class can go through it without a null check.
            this.ErrorResponseRepeatForResponseCodes = new byte[] {};
            this.RepeatAttemptIfUnexpectedResponseDetected = true;
        }

        /// <summary>
        /// Gets response packet
        /// </summary>
        public CommeterResponsePacket Packet { get; private set; }

        /// <summary>
        /// Gets/sets the code of command
        /// </summary>
        public byte RequestCommandCode { get; set; }

        public override string ToDebugString()
        {
            // The requested code is logged along with the packet, which helps spot a reply that
            // doesn't match.
            StringBuilder buffer = new StringBuilder(base.ToDebugString());
            buffer.AppendLine(
                string.Format("RequestedCommandCode: {0}",
                              this.RequestCommandCode));
            buffer.AppendLine("Packet:").AppendLine();
            this.Packet.ToDebugString().AppendWithIndent(buffer);

            return buffer.ToString();
        }
    }
}
