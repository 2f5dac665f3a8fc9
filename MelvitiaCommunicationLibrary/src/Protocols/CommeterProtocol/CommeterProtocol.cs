/*
 * Exchanges fixed-layout request and reply frames with a device over the physical layer.
 * InternalSend has CommeterPacketBuilder lay out the request's fields into RawPacket and writes
 * it. InternalReceive reads the reply byte by byte and checks it against the expected layout.
 * AfterSendHandler must run between the two, because receiving uses the copied request command
 * code to find the expected reply length in Consts.RESP_CMD_LENS and to check the echoed code.
 * Each reply frame is a command code, a length byte, the data bytes and a one-byte sum checksum.
 * Command code 7 is followed by a second frame.
 */
using System;
using System.IO;
using System.Text;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols.CommeterProtocol;
using Melvitia.Exceptions.DevComm;
using Melvitia.ServiceUtils;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
    /// <summary>
    /// Provides functionality for communication with devices which use 
    /// CommeterProtocol for data exchange
    /// </summary>
    public class CommeterProtocol : Protocol
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommeterProtocol"/> class.
        /// </summary>
        /// <param name="communication">Physical layer object</param>
        /// <param name="configuration">Protocol configuration object</param>
        public CommeterProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
            // InternalSend uses this builder to turn request fields into RawPacket.
            packetBuilder = new CommeterPacketBuilder();
        }

        /// <summary>
        /// Returns the type of protocol object for which it can be used
        /// </summary>
        /// <returns>Type of supported protocol object</returns>
        protected override Type GetProtocolConfigurationType()
		{
			return typeof(CommeterProtocolConfiguration);
		}

        /// <summary>
        /// Sends given request
        /// </summary>
        /// <param name="request">Request to be send</param>
        protected override void InternalSend(Request request)
        {
            if (!(request is CommeterProtocolRequest))
            {
                throw new ArgumentException("request must be of CommeterProtocolRequest type");
            }

            CommeterRequestPacket packet = (request as CommeterProtocolRequest).Packet;

            // Build packet
            try
            {
                // The returned result enum is ignored; build failures surface only as exceptions.
                // For example, CommeterPacketBuilder throws for a command code missing from
                // Consts.REQ_CMD_LENS.
                packetBuilder.BuildPacket(packet);
                CommunicationLog.Append(LogTypeEnum.Debug, new StringBuilder().
                    AppendLine("CommeterProtocol.InternalSend, After packet build").
                    AppendLine("Packet").
                    AppendTextWithIndent(packet.ToDebugString()).ToString());
            }
            catch (DevCommException)
            {
                // A DevCommException is rethrown unchanged so its error code is kept. Any other
                // exception is wrapped below as UnableToBuildPacket.
                throw;
            }
            catch (Exception exc)
            {
                throw DevCommException.Create(exc, DevCommErrorEnum.UnableToBuildPacket);
            }

            // The whole frame goes out in one write; its length was fixed by the builder from the
            // command code's table entry.
            comm.Write(packet.RawPacket, 0, packet.RawPacket.Length);
        }
        /// <summary>
        /// Receives and parses response
        /// </summary>
        /// <param name="response">Response object</param>
        protected override void InternalReceive(Response response)
        {
            if (!(response is CommeterProtocolResponse))
            {
                throw new ArgumentException("response must be of CommeterProtocolResponse type");
            }

            CommeterProtocolResponse protocolResponse = (CommeterProtocolResponse) response;
            CommeterResponsePacket packet = protocolResponse.Packet;

            // Check response packet for supported command response
            if (Consts.RESP_CMD_LENS[protocolResponse.RequestCommandCode] == 0)
            {
                return;
            }

            // The same stream is passed to every ReadByte call here and to ReadAndVerifyCheckSum.
            using (MemoryStream mem = new MemoryStream())
            {
                // Only the first byte waits with FirstCharToCharTimeout; every following byte uses
                // ChartToCharTimeout.
                packet.CommandCode = ReadByte(mem, (Configuration as CommeterProtocolConfiguration).FirstCharToCharTimeout, DevCommErrorEnum.CantReadPacket);
                packet.Byte2 = ReadByte(mem, (Configuration as CommeterProtocolConfiguration).ChartToCharTimeout, DevCommErrorEnum.CantReadPacket);

                // The frame is rejected unless it echoes the request's code and its length byte
                // equals the table length minus 2. For a table length of 5, Byte2 must be 3. The
                // same rule is used when building requests.
                if (packet.CommandCode != protocolResponse.RequestCommandCode || 
                    !Consts.RESP_CMD_LENS.ContainsKey(packet.CommandCode) ||
                    packet.Byte2 != Consts.RESP_CMD_LENS[packet.CommandCode] - 2)
                {
                    throw DevCommException.Create(DevCommErrorEnum.PacketCantBeRecognized);
                }

                // Frame length = 2 header bytes + data + 1 checksum, so a length of 4 gives one
                // data byte. At 3 or less no data is read and Data is left unchanged.
                if (Consts.RESP_CMD_LENS[packet.CommandCode] > 3)
                {
                    int length = Consts.RESP_CMD_LENS[packet.CommandCode] - 3;
                    packet.Data = new byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        packet.Data[i] = ReadByte(mem, (Configuration as CommeterProtocolConfiguration).ChartToCharTimeout, DevCommErrorEnum.CantReadPacket);
                    }
                }

                // The checksum byte follows the data and covers the code, the length byte and the
                // data.
                ReadAndVerifyCheckSum(packet, mem);

                // Command 7 is answered twice. The first frame's leading data byte must be 21, and
                // then a second frame is read and checked the same way.
                if (protocolResponse.RequestCommandCode == 7)
                {
                    if (packet.Data[0] != 21)
                    {
                        throw DevCommException.Create(DevCommErrorEnum.PacketCantBeRecognized);
                    }
                    
                    // The second frame's first two bytes use the EraseDataMem2nd timeouts rather
                    // than the normal ones.
                    packet.CommandCode = ReadByte(mem, (Configuration as CommeterProtocolConfiguration).EraseDataMem2ndResponseFirstCharToCharTimeout,
                        DevCommErrorEnum.CantReadPacket);
                    packet.Byte2 = ReadByte(mem, (Configuration as CommeterProtocolConfiguration).EraseDataMem2ndResponseChartToCharTimeout,
                        DevCommErrorEnum.CantReadPacket);

                    if (packet.CommandCode != protocolResponse.RequestCommandCode ||
                        !Consts.RESP_CMD_LENS.ContainsKey(packet.CommandCode) ||
                        packet.Byte2 != Consts.RESP_CMD_LENS[packet.CommandCode] - 2)
                    {
                        throw DevCommException.Create(DevCommErrorEnum.PacketCantBeRecognized);
                    }
                    // Only one data byte is read from the second frame, and it overwrites Data[0].
                    packet.Data[0] = ReadByte(mem, (Configuration as CommeterProtocolConfiguration).ChartToCharTimeout,
                        DevCommErrorEnum.CantReadPacket);

                    ReadAndVerifyCheckSum(packet, mem);

                    // The second frame must also carry 21 in its data byte.
                    if(packet.Data[0] != 21)
                    {
                        throw DevCommException.Create(DevCommErrorEnum.PacketCantBeRecognized);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one byte as the received checksum and throws InvalidPacketCheckSum if it differs
        /// from the sum computed over the fields already read.
        /// </summary>
        private void ReadAndVerifyCheckSum(CommeterResponsePacket packet, MemoryStream mem)
        {
            byte checkSum = ReadByte(mem, (Configuration as CommeterProtocolConfiguration).ChartToCharTimeout,
                DevCommErrorEnum.CantReadPacket);
            byte computedCheckSum = ComputeCheckSum(packet);

            if (checkSum != computedCheckSum)
            {
                throw DevCommException.Create(DevCommErrorEnum.InvalidPacketCheckSum);
            }
        }

        /// <summary>
        /// Sums CommandCode, Byte2 and, through RSLoggerPacketBuilder.ComputeCheckSum, the data
        /// bytes. The total is cast to byte, so 200 + 100 = 300 becomes 44.
        /// </summary>
        public static byte ComputeCheckSum(CommeterResponsePacket packet)
        {
            int checkSum = 0;

            checkSum += packet.CommandCode;
            checkSum += packet.Byte2;

            // A null or empty Data contributes nothing, so the checksum is just code plus length
            // byte.
            return packet.Data != null && packet.Data.Length > 0
                ? (byte) (checkSum + RSLoggerProtocol.RSLoggerPacketBuilder.ComputeCheckSum(packet.Data, 0, packet.Data.Length))
                : (byte) (checkSum);
        }

        /// <summary>
        /// Should be called after sending of the request. 
        /// Passes the command code of the request to the response.
        /// </summary>
        /// <param name="request">Request that was sent</param>
        /// <param name="response">Corresponding response object</param>
        public override void AfterSendHandler(Request request, Response response)
        {
            if (!(request is CommeterProtocolRequest))
            {
                throw new ArgumentException("Request must be of CommeterProtocolRequest type.");
            }

            if (!(response is CommeterProtocolResponse))
            {
                throw new ArgumentException("Request must be of CommeterProtocolResponse type.");
            }

            (response as CommeterProtocolResponse).RequestCommandCode = (request as CommeterProtocolRequest).Packet.CommandCode;
        }
    }
}
