/*
 * Sends flash read, write or reset requests and checks the module's replies. InternalSend builds
 * the request packet through the builder set in the constructor and writes all of its raw bytes.
 * AfterSendHandler then copies the request's job and area into the response. InternalReceive
 * relies on those two fields: it skips reading for a reset, matches a four-byte header built from
 * the job's reply mask and the area, and reads the area's data length for a read. So
 * AfterSendHandler must run between the send and the receive.
 */
using System;
using System.IO;
using System.Linq;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;
using Melvitia.Exceptions.DevComm;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol
{
    /// <summary>
    /// Reads and writes module flash areas by fixed headers; no checksum or status byte is used.
    /// </summary>
    public class XPortFlashProtocol : Protocol
    {
        public XPortFlashProtocol(Communication communication, ProtocolConfigration configuration) : base(communication, configuration)
        {
            // The builder goes into the base class's packetBuilder field, and InternalSend calls
            // BuildPacket on it.
            packetBuilder = new XPortFlashPacketBuilder();
        }

        protected override Type GetProtocolConfigurationType()
        {
            return typeof(XPortFlashProtocolConfiguration);
        }

        protected override void InternalSend(Request request)
        {
            if (!(request is XPortFlashProtocolRequest))
            {
                throw new ArgumentException("request must be of XPortFlashProtocolRequest type");
            }
            var packet = (request as XPortFlashProtocolRequest).Packet;
            // A build failure is wrapped as Error_PacketBuild, while a DevCommException passes
            // through unchanged so its error code survives.
            try {
                packetBuilder.BuildPacket(packet);
                CommunicationLog.Append(ServiceUtils.LogTypeEnum.Debug, new System.Text.StringBuilder()
                          .AppendLine("XPortFlashProtocol.InternalSend, After packet build")
                          .AppendLine("Packet").AppendTextWithIndent(packet.ToDebugString()).ToString());
            } catch (DevCommException) {
                throw;
            } catch (Exception ex) {
                throw DevCommException.Create(ex, DevCommErrorEnum.Error_PacketBuild);
            }

            // The whole raw packet is written, so its length is whatever the builder produced for
            // the job.
            comm.Write(packet.RawPacket, 0, packet.RawPacket.Length);
        }

        protected override void InternalReceive(Response response)
        {
            if (!(response is XPortFlashProtocolResponse))
            {
                throw new ArgumentException("response must be of XPortFlashProtocolResponse type");
            }
            var flashResponse = response as XPortFlashProtocolResponse;
            XPortFlashResponsePacket packet = flashResponse.Packet;
            // A reset gets no reply, so nothing is read.
            if (flashResponse.RequestJob == Job.RESET)
            {
                return;
            }
            using (MemoryStream mem = new MemoryStream())
            {
                packet.Header = new byte[4];
                // The first header byte waits with the first-char timeout, and the other three use
                // the char-to-char timeout.
                packet.Header[0] = ReadByte(mem, (Configuration as XPortFlashProtocolConfiguration).FirstCharToCharTimeout, DevCommErrorEnum.Error_Timeout_During_Receive);
                for (int i = 1; i < 4; i++)
                {
                    packet.Header[i] = ReadByte(mem, (Configuration as XPortFlashProtocolConfiguration).ChartToCharTimeout, DevCommErrorEnum.Error_Timeout_During_Receive);
                }
                // The reply header must match the reply mask with the area number in the low
                // nibble of byte 3; any other byte throws.
                byte[] expectedHeader = new byte[4];
                switch (flashResponse.RequestJob)
                {
                    case Job.READ:
                        Array.Copy(Consts.READ_HEADER_REPLY_MASK, expectedHeader, 4);
                        // The mask's high nibble is kept and the area number is ORed into the low
                        // nibble, so the number must be 0 to 15 to stay in it. For example, a mask
                        // byte 0xA7 with area number 2 gives 0xA0 | 2 = 0xA2.
                        expectedHeader[3] = (byte)((expectedHeader[3] & 0xf0) | AreaHelper.AreaToNumber(flashResponse.RequestArea));
                        break;
                    case Job.WRITE:
                        Array.Copy(Consts.WRITE_HEADER_REPLY_MASK, expectedHeader, 4);
                        expectedHeader[3] = (byte)((expectedHeader[3] & 0xf0) | AreaHelper.AreaToNumber(flashResponse.RequestArea));
                        break;
                }
                // The header is compared before any data is read, so a wrong header throws without
                // consuming the data bytes.
                if (!expectedHeader.SequenceEqual(packet.Header))
                {
                    throw DevCommException.Create(DevCommErrorEnum.Error_Unexpected_Response);
                }
                // Only a read reply carries data: exactly the area length, with no trailer.
                if (flashResponse.RequestJob == Job.READ)
                {
                    // The data length depends only on the requested area, which AfterSendHandler
                    // copied from the request.
                    int dataLen = Consts.AREA_LENS[flashResponse.RequestArea];
                    packet.Data = new byte[dataLen];
                    for (int i = 0; i < dataLen; i++)
                    {
                        // Each data byte uses the char-to-char timeout, so a gap longer than that
                        // timeout ends the read with Error_Timeout_During_Receive.
                        packet.Data[i] = ReadByte(mem, (Configuration as XPortFlashProtocolConfiguration).ChartToCharTimeout, DevCommErrorEnum.Error_Timeout_During_Receive);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the job and area into the response, because InternalReceive needs them to know
        /// the expected header and the data length.
        /// </summary>
        public override void AfterSendHandler(Request request, Response response)
        {
            if (!(request is XPortFlashProtocolRequest))
            {
                throw new ArgumentException("Request must be of XPortFlashProtocolRequest type.");
            }
            if (!(response is XPortFlashProtocolResponse))
            {
                throw new ArgumentException("Request must be of XPortFlashProtocolResponse type.");
            }
            // InternalReceive reads RequestJob and RequestArea to choose whether to read a reply,
            // which header to expect and how much data follows.
            XPortFlashProtocolRequest flashRequest = request as XPortFlashProtocolRequest;
            // kopirovani informaci o prikazu do odpovedi
            (response as XPortFlashProtocolResponse).RequestJob = flashRequest.Packet.Job;
            (response as XPortFlashProtocolResponse).RequestArea = flashRequest.Packet.Area;
        }
    }
}
