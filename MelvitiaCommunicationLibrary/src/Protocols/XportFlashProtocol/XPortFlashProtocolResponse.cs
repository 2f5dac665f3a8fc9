/*
 * Holds one XPortFlash reply packet. It turns off the error-response check and every repeat, and
 * leaves the repeat code list null.
 */
using System.Text;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;

namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol
{
    public class XPortFlashProtocolResponse : Response
    {
        public XPortFlashProtocolResponse()
        {
            Packet = new XPortFlashResponsePacket();
            PerformErrorResponseCheck = false;
            RepeatAttemptIfErrorResponseDetected = false;
            ErrorResponseRepeatForResponseCodes = null;
            RepeatAttemptIfUnexpectedResponseDetected = false;
        }

        public XPortFlashResponsePacket Packet { get; private set; }

        public Job RequestJob { get; set; }
        public AreaEnum RequestArea { get; set; }

        /// <summary>
        /// Writes the base debug text, then a "Packet:" line and a blank line, then the packet text
        /// indented.
        /// </summary>
        public override string ToDebugString()
        {
            StringBuilder strB = new StringBuilder(base.ToDebugString());
            strB.AppendLine("Packet:").AppendLine();
            Melvitia.StringUtils.StringHelper.AppendWithIndent(Packet.ToDebugString(), strB);

            return strB.ToString();
        }
    }
}
