/*
 * Response for the numbered protocol. It holds the criteria that CheckIfResponseExpected matches
 * against, and RequestPacketNumber, which AfterSendHandler fills and InternalReceive compares with
 * each received frame.
 */
using System;
using System.Text;
using Melvitia.Utils.CalcUtils;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    public class BeltevoProtocolWithPNResponse : BeltevoProtocolResponse
    {
        /// <summary>
        /// The defaults describe one response shape: command 0x10, sub-address Consts.ADDRESS_ZERO
        /// and two data bytes. A request that expects a different reply must overwrite them before
        /// the check runs. Both repeat flags start enabled.
        /// </summary>
        public BeltevoProtocolWithPNResponse()
            : base()
        {
            packet = new BeltevoProtocolWithPNPacket();

            ExpectedCmdCode = 0x10;
            ExpectedSubAddress = Consts.ADDRESS_ZERO;
            ExpectedDataLength = 0x02;
            AlternativeExpectedDataLengths = null;
            RepeatAttemptIfErrorResponseDetected = true;
            RepeatAttemptIfUnexpectedResponseDetected = true;
        }

        public byte ExpectedCmdCode { get; set; }
        public byte[] ExpectedSubAddress { get; set; }
        public int ExpectedDataLength { get; set; }
        /// <summary>
        /// Null means only ExpectedDataLength is accepted.
        /// </summary>
        public int[] AlternativeExpectedDataLengths { get; set; }

        /// <summary>
        /// Cast view of the base packet, which the constructor sets to a
        /// BeltevoProtocolWithPNPacket.
        /// </summary>
        public BeltevoProtocolWithPNPacket PacketWithPN
        {
            get
            {
                return (BeltevoProtocolWithPNPacket)Packet;
            }
        }

        public byte RequestPacketNumber { get; set; }
        
        public override string ToDebugString()
        {
            StringBuilder str = new StringBuilder(base.ToDebugString());
            str.AppendLine(String.Format("ExpectedCmdCode: {0}", ExpectedCmdCode));
            str.AppendLine(String.Format("ExpectedSubAddress: {0}",
                ExpectedSubAddress != null ? BitConverter.ToString(ExpectedSubAddress) : "NULL"));
            str.AppendLine(String.Format("ExpectedDataLength: {0}", ExpectedDataLength));
            str.AppendLine(String.Format("RequestPacketNumber: {0}", RequestPacketNumber));

            // Alternatives are listed comma-separated, so {4, 6} prints as "4, 6"; null prints as
            // NULL.
            StringBuilder alternativeExpectedDataLengths = new StringBuilder();

            if (AlternativeExpectedDataLengths == null)
            {
                alternativeExpectedDataLengths.Append("NULL");
            }
            else
            {
                for (int i = 0; i < AlternativeExpectedDataLengths.Length; i++)
                {
                    if (i != 0)
                    {
                        alternativeExpectedDataLengths.Append(", ");
                    }

                    alternativeExpectedDataLengths.Append(AlternativeExpectedDataLengths[i]);
                }
            }

            str.AppendLine(String.Format("AlternativeExpectedDataLengths: {0}", alternativeExpectedDataLengths.ToString()));
            return str.ToString();
        }
    }
}
