/*
 * Sends caller-supplied byte frames to a bootloader and reads back a reply of known length,
 * optionally checking its leading bytes. InternalSend has MspBootloaderPacketBuilder produce
 * RawPacket from the request, then writes it. AfterSendHandler copies the expected prefix and
 * length onto the response. InternalReceive then reads exactly that many bytes into the response's
 * RawPacket. Both the request and the response must be of this protocol's types, or an
 * ArgumentException is thrown.
 */
using System;
using System.IO;
using System.Text;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.Exceptions.DevComm;
using Melvitia.ServiceUtils;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol
{
    public class MspBootloaderProtocol : Protocol
    {
        public MspBootloaderProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
            packetBuilder = new MspBootloaderPacketBuilder();
        }

        protected override Type GetProtocolConfigurationType()
        {
            return typeof(MspBootloaderProtocolConfiguration);
        }

        protected override void InternalSend(Request request)
        {
            if (!(request is MspBootloaderProtocolRequest))
            {
                throw new ArgumentException("request must be of MspBootloaderProtocolRequest type");
            }

            MspBootloaderRequestPacket packet = (request as MspBootloaderProtocolRequest).Packet;

            // Build packet
            try
            {
                // Any failure other than a DevCommException is wrapped as UnableToBuildPacket
                // below.
                packetBuilder.BuildPacket(packet);
                CommunicationLog.Append(LogTypeEnum.Debug, new StringBuilder().
                    AppendLine("MspBootloaderProtocol.InternalSend, After packet build").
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

            // Sends the whole RawPacket produced by the builder in one write.
            comm.Write(packet.RawPacket, 0, packet.RawPacket.Length);
        }

        protected override void InternalReceive(Response response)
        {
            if (!(response is MspBootloaderProtocolResponse))
            {
                throw new ArgumentException("response must be of MspBootloaderProtocolResponse type");
            }

            MspBootloaderProtocolResponse protocolResponse = response as MspBootloaderProtocolResponse;

            // With no reply expected, RawPacket is neither allocated nor touched.
            if (protocolResponse.ExpectedReceiveDataLength == 0)
            {
                return;
            }

            // Allocate packet
            protocolResponse.Packet.RawPacket = new byte[protocolResponse.ExpectedReceiveDataLength];

            using (MemoryStream mem = new MemoryStream())
            {
                // Declared outside the loop so the second loop can continue from the first byte
                // not yet read.
                int j = 0;
                // With a null prefix this loop reads the whole reply unchecked and the next loop
                // does nothing. Otherwise it stops at the prefix length or the total length,
                // whichever comes first.
                for (; ((protocolResponse.ExpectedReceiveDataPrefix == null) || (j < protocolResponse.ExpectedReceiveDataPrefix.Length)) && (j < protocolResponse.ExpectedReceiveDataLength); j++)
                {
                    byte b;

                    // Only the first byte gets the longer first-char timeout.
                    if (j == 0)
                    {
                        b = ReadByte(mem, (Configuration as MspBootloaderProtocolConfiguration).FirstCharToCharTimeout, DevCommErrorEnum.CantReadPacket);
                    }
                    else
                    {
                        b = ReadByte(mem, (Configuration as MspBootloaderProtocolConfiguration).ChartToCharTimeout, DevCommErrorEnum.CantReadPacket);
                    }

                    protocolResponse.Packet.RawPacket[j] = b;

                    if (protocolResponse.ExpectedReceiveDataPrefix != null)
                    {
                        // A mismatch aborts right after the wrong byte is read; the rest of the
                        // reply is not read.
                        if (protocolResponse.ExpectedReceiveDataPrefix[j] != b)
                        {
                            throw DevCommException.Create(DevCommErrorEnum.PacketCantBeRecognized);
                        }
                    }
                }

                // For a one-byte prefix and length 3, byte 0 is read and compared above, and bytes
                // 1 and 2 are read here with the char-to-char timeout.
                for (int i = j; i < protocolResponse.ExpectedReceiveDataLength; i++)
                {
                    // With an empty prefix the first byte is read here, so it gets the first-char timeout.
                    protocolResponse.Packet.RawPacket[i] = ReadByte(mem, (i == 0) ? (Configuration as MspBootloaderProtocolConfiguration).FirstCharToCharTimeout : (Configuration as MspBootloaderProtocolConfiguration).ChartToCharTimeout, DevCommErrorEnum.CantReadPacket);
                }
            }
        }
        
        /// <summary>
        /// Must run before InternalReceive; otherwise the response length stays 0 and nothing is
        /// read.
        /// </summary>
        public override void AfterSendHandler(Request request, Response response)
        {
            if (!(request is MspBootloaderProtocolRequest))
            {
                throw new ArgumentException("Request must be of MspBootloaderProtocolRequest type.");
            }

            if (!(response is MspBootloaderProtocolResponse))
            {
                throw new ArgumentException("Request must be of MspBootloaderProtocolResponse type.");
            }

            MspBootloaderProtocolRequest castReq = request as MspBootloaderProtocolRequest;

            (response as MspBootloaderProtocolResponse).ExpectedReceiveDataPrefix = castReq.ExpectedReceiveDataPrefix;
            (response as MspBootloaderProtocolResponse).ExpectedReceiveDataLength = castReq.ExpectedReceiveDataLength;
        }
    }
}
