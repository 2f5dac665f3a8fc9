using System;
using System.IO;
using System.Text;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.Exceptions.DevComm;
using Melvitia.ServiceUtils;
using Melvitia.StringUtils;
using System.Diagnostics;
using System.Threading;

namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
    /// <summary>
    /// Provides functionality for communication with devices which use 
    /// FlashMonitorProtocol for data exchange
    /// </summary>
    public class FlashMonitorProtocol : Protocol
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlashMonitorProtocol"/> class.
        /// </summary>
        /// <param name="communication">Physical layer object</param>
        /// <param name="configuration">Protocol configuration object</param>
        public FlashMonitorProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
            packetBuilder = new FlashMonitorPacketBuilder();
        }

        /// <summary>
        /// Returns the type of protocol object for which it can be used
        /// </summary>
        /// <returns>Type of supported protocol object</returns>
        protected override Type GetProtocolConfigurationType()
        {
            return typeof(FlashMonitorProtocolConfiguration);
        }

        /// <summary>
        /// Sends given request
        /// </summary>
        /// <param name="request">Request to be send</param>
        protected override void InternalSend(Request request)
        {
            if (!(request is FlashMonitorProtocolRequest))
            {
                throw new ArgumentException("request must be of FlashMonitorProtocolRequest type");
            }

            FlashMonitorRequestPacket packet = (request as FlashMonitorProtocolRequest).Packet;

            // Build packet
            try
            {
                packetBuilder.BuildPacket(packet);
                CommunicationLog.Append(LogTypeEnum.Debug, new StringBuilder().
                    AppendLine("FlashMonitorProtocol.InternalSend, After packet build").
                    AppendLine("Packet").
                    AppendTextWithIndent(packet.ToDebugString()).ToString());
            }
            catch (DevCommException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw DevCommException.Create(exc, DevCommErrorEnum.UnableToBuildPacket);
            }

            comm.Write(packet.RawPacket, 0, packet.RawPacket.Length);
        }

        /// <summary>
        /// Receives and parses response
        /// </summary>
        /// <param name="response">Response object</param>
        protected override void InternalReceive(Response response)
        {
            if (!(response is FlashMonitorProtocolResponse))
            {
                throw new ArgumentException("response must be of FlashMonitorProtocolResponse type");
            }

            FlashMonitorProtocolResponse protocolResponse = response as FlashMonitorProtocolResponse;

            // In spin-wait mode no reply is read. The call waits and then returns, leaving
            // Packet.RawPacket unset.
            if (protocolResponse.SpinwaitInsteadOfCheckingResponse)
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Busy-waits for SpinwaitMiliseconds, a byte value from 0 to 255, and then sleeps
                // for the same time again. The total wait is about twice that value.
                do { } while (sw.ElapsedMilliseconds < protocolResponse.SpinwaitMiliseconds);
                sw.Stop();
                Thread.Sleep((int)protocolResponse.SpinwaitMiliseconds);
                return;
            }

            // A length of zero means no reply is expected, so the read is skipped.
            if (protocolResponse.ExpectedReceiveDataLength == 0)
            {
                return;
            }

            // Allocate packet
            protocolResponse.Packet.RawPacket = new byte[protocolResponse.ExpectedReceiveDataLength];

            using (MemoryStream mem = new MemoryStream())
            {
                int j = 0;
                // With no prefix, every byte is read here. With a prefix, the loop stops at the
                // prefix length or at the expected length, whichever comes first.
                for (; ((protocolResponse.ExpectedReceiveDataPrefix == null) || (j < protocolResponse.ExpectedReceiveDataPrefix.Length)) && (j < protocolResponse.ExpectedReceiveDataLength); j++)
                {
                    byte b;

                    // The first byte waits with the first-char timeout, and every byte after it
                    // waits with the gap allowed between characters.
                    if (j == 0)
                    {
                        b = ReadByte(mem, (Configuration as FlashMonitorProtocolConfiguration).FirstCharToCharTimeout, DevCommErrorEnum.CantReadPacket);
                    }
                    else
                    {
                        b = ReadByte(mem, (Configuration as FlashMonitorProtocolConfiguration).ChartToCharTimeout, DevCommErrorEnum.CantReadPacket);
                    }

                    protocolResponse.Packet.RawPacket[j] = b;

                    if (protocolResponse.ExpectedReceiveDataPrefix != null)
                    {
                        if (protocolResponse.ExpectedReceiveDataPrefix[j] != b)
                        {   
                            // Wrong packet
                            throw DevCommException.Create(DevCommErrorEnum.PacketCantBeRecognized);
                        }
                    }
                }

                // Reads whatever is left after the prefix, so the total read is
                // ExpectedReceiveDataLength bytes.
                for (int i = j; i < protocolResponse.ExpectedReceiveDataLength; i++)
                {
                    // With an empty prefix the first byte is read here, so it gets the first-char timeout.
                    protocolResponse.Packet.RawPacket[i] = ReadByte(mem, (i == 0) ? (Configuration as FlashMonitorProtocolConfiguration).FirstCharToCharTimeout : (Configuration as FlashMonitorProtocolConfiguration).ChartToCharTimeout, DevCommErrorEnum.CantReadPacket);
                }
            }
        }
        /// <summary>
        /// Should be called after sending of the request. 
        /// Passes the expected receive data prefix and length and the spin-wait settings from request to response.
        /// </summary>
        /// <param name="request">Request that was sent</param>
        /// <param name="response">Corresponding response object</param>
        public override void AfterSendHandler(Request request, Response response)
        {
            if (!(request is FlashMonitorProtocolRequest))
            {
                throw new ArgumentException("Request must be of FlashMonitorProtocolRequest type.");
            }

            if (!(response is FlashMonitorProtocolResponse))
            {
                throw new ArgumentException("Request must be of FlashMonitorProtocolResponse type.");
            }

            FlashMonitorProtocolRequest castReq = request as FlashMonitorProtocolRequest;

            (response as FlashMonitorProtocolResponse).SetFromRequest(castReq);
        }
    }
}
