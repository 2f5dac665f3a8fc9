/*
 * Runs the numbered request/response exchange that the device protocols below build on.
 * InternalSend stamps each outgoing packet with the next number from lastPacketNumber, builds it
 * and writes it, and AfterSendHandler copies that number into the response. InternalReceive
 * searches for a frame-detect byte, reads enough encoded bytes to learn the data length, reads the
 * rest, and then adds single bytes until the parse succeeds. Frames whose packet number or sender
 * does not match are discarded and the search starts again, up to a configured count.
 * CheckIfResponseExpected and CheckDeviceResponsedError then treat the parsed packet as an
 * expected reply, a device error or an unexpected reply.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;
using System.Timers;
using Melvitia.Utils.CalcUtils;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.UsbHid;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.ServiceUtils;
using Melvitia.StringUtils;
using Melvitia.Types;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    public abstract class BeltevoProtocolWithPN : BeltevoProtocol
    {
        /// <summary>
        /// Counter shared by every send through this instance. It holds the number last given out,
        /// so zero means none has been issued yet.
        /// </summary>
        byte lastPacketNumber;

        #region Utils
        /// <summary>
        /// Yields 1 through 255 in turn and never 0. At 255 the counter is reset to 0 before the
        /// pre-increment, so the number after 255 is 1.
        /// </summary>
        private byte GetNewpacketNumber()
        {
            if (lastPacketNumber == byte.MaxValue)
            {
                lastPacketNumber = 0;
            }

            return ++lastPacketNumber;
        }
        #endregion

        #region Construction
        public BeltevoProtocolWithPN(Communication communication, ProtocolConfigration configuration)
			: base(communication, configuration)
        {
            // The numbered builder maps raw byte 1 to PacketNumber, so building and parsing both
            // carry the number in that position.
            packetBuilder = new BeltevoProtocolsWithPNPacketBuilder();
            lastPacketNumber = 0;
        }
        #endregion

        #region IsErrorResponse
        /// <summary>
        /// A device error frame is recognised by shape alone: command code 0, a sub-address equal
        /// to Consts.ADDRESS_ZERO and exactly one data byte, which holds the error code. The packet
        /// number and sender play no part here.
        /// </summary>
        public static bool IsErrorResponse(BeltevoProtocolWithPNResponse response)
        {
            BeltevoProtocolWithPNPacket packet = response.PacketWithPN;

            if (packet.CommandCode == 0x00
                && packet.SubAddress.SequenceEqual(Consts.ADDRESS_ZERO)
                && packet.Data.Length == 1)
            {
                return true;
            }

            return false;
        }

        public static byte GetError(BeltevoProtocolWithPNResponse response)
        {
			if (!IsErrorResponse(response))
            {
				throw new ArgumentException("BeltevoProtocolWithPN.GetError accepts only error response as parameter response");
            }

            return response.PacketWithPN.Data[0];
        }
        #endregion

        #region Other methods
        /// <summary>
        /// InternalSend assigns the packet number, so this copy only holds the sent number once the
        /// request has gone out. InternalReceive compares RequestPacketNumber with the number in
        /// each received frame.
        /// </summary>
        public override void AfterSendHandler(Request request, Response response)
        {
            if (!(request is BeltevoProtocolWithPNRequest))
                throw new ArgumentException("Request must be of BeltevoProtocolWithPNRequest type.");

            if (!(response is BeltevoProtocolWithPNResponse))
                throw new ArgumentException("Request must be of BeltevoProtocolWithPNResponse type.");

            ((BeltevoProtocolWithPNResponse)response).RequestPacketNumber =
                ((BeltevoProtocolWithPNPacket)((BeltevoProtocolWithPNRequest)request).Packet).PacketNumber;
        }

        /// <summary>
        /// Allows a repeat only when the response permits repeats on error and its code list is
        /// either empty, in which case any code qualifies, or holds the device's code. With the
        /// codes {0x8A, 0x82}, code 0x82 gives true and 0x81 gives false.
        /// </summary>
        public override bool CanRepeatAfterDeviceRespondedError(Response response, DevCommException ex)
        {
            base.CanRepeatAfterDeviceRespondedError(response, ex);

            return response.RepeatAttemptIfErrorResponseDetected && 
                (!response.ErrorResponseRepeatForResponseCodes.Any() ||
                // true, if response.ErrorResponseRepeatForResponseCodes contains ex.DeviceErrorResponseCode
                response.ErrorResponseRepeatForResponseCodes.Any(x => x == ex.DeviceErrorResponseCode));
        }

        public override void CheckIfResponseExpected(Response response)
        {
			if (!(response is BeltevoProtocolWithPNResponse))
				throw new ArgumentException("BeltevoProtocolWithPN.CheckIfResponseExpected parameter response must be of type BeltevoProtocolWithPNResponse.");

			// Error frames are let through here so that CheckDeviceResponsedError reports them.
			if (IsErrorResponse((BeltevoProtocolWithPNResponse)response))
            {
                return;
            }

            bool found = false;

            BeltevoProtocolWithPNResponse casted = (BeltevoProtocolWithPNResponse)response;

            // Command code and sub-address must both match before the length is checked. Example:
            // ExpectedDataLength 2 with alternatives {4, 6} accepts 2, 4 or 6 data bytes and
            // rejects 3.
            if ((casted.PacketWithPN.CommandCode == casted.ExpectedCmdCode) &&
                (casted.PacketWithPN.SubAddress.SequenceEqual(casted.ExpectedSubAddress)))
            {
                if (casted.PacketWithPN.Data.Length == casted.ExpectedDataLength)
                {
                    found = true;
                }
                else if (casted.AlternativeExpectedDataLengths != null)
                {
                    for (int i = 0; i < casted.AlternativeExpectedDataLengths.Length && !found; i++)
                    {
                        if (casted.PacketWithPN.Data.Length == casted.AlternativeExpectedDataLengths[i])
                        {
                            found = true;
                        }
                    }
                }
            }

            if (!found)
            {
                throw DevCommException.Create(DevCommErrorEnum.UnexpectedResponse);
            }
        }

        public override void CheckDeviceResponsedError(Response response)
        {			
			// When the response opts out of this check, error frames pass unreported, because
			// CheckIfResponseExpected accepts them.
			if (!response.PerformErrorResponseCheck)
			{
				return;
			}

			if (!(response is BeltevoProtocolWithPNResponse))
				throw new ArgumentException("BeltevoProtocolWithPN.CheckDeviceResponsedError parameter response must be of type BeltevoProtocolWithPNResponse.");

            BeltevoProtocolWithPNResponse casted = (BeltevoProtocolWithPNResponse)response;

            if (IsErrorResponse(casted))
            {
                // The device type comes from the concrete protocol, so the same error byte is
                // reported against the right device.
                throw DevCommException.CreateErrorResponse(BeltevoProtocolWithPN.GetError(casted), DevTypeForDevErrorResponse);
            }
        }
        #endregion

        #region Pure Void Methods
        protected override Type GetProtocolConfigurationType()
        {
            return typeof(BeltevoProtocolWithPNConfiguration);
        }

        protected override void InternalSend(Request request)
        {
            if (!(request is BeltevoProtocolWithPNRequest))
            {
                throw new System.ArgumentException("request must be of BeltevoProtocolWithPNRequest type");
            }

            InternalSend((BeltevoProtocolWithPNPacket)((BeltevoProtocolRequest)request).Packet);
        }

        private void InternalSend(BeltevoProtocolWithPNPacket packet)
		{
			// The number is stamped before building because the builder writes it into raw byte 1,
			// which the CRC covers.
			packet.PacketNumber = GetNewpacketNumber();
			
			try
			{
				this.packetBuilder.BuildPacket(packet);

				CommunicationLog.Append(LogTypeEnum.Development, new StringBuilder().AppendLine("BeltevoProtocolWithPN.InternalSend, After packet build")
					.AppendLine("Packet").AppendTextWithIndent(packet.ToDebugString())
					.ToString());				
			}
			catch (DevCommException)
			{
				// Library exceptions pass through unchanged, and anything else is wrapped as
				// PacketBuildingFailed.
				throw;
			}
			catch (Exception ex)
			{
				throw DevCommException.Create(ex, DevCommErrorEnum.PacketBuildingFailed);
			}

            comm.Write(packet.CobsEncodedRawPacket, 0, packet.CobsEncodedRawPacket.Length);
        }

        protected override void InternalReceive(Response response)
        {
            if (!(response is BeltevoProtocolWithPNResponse))
            {
                throw new System.ArgumentException("response must of BeltevoProtocolWithPNResponse type");
            }
            
            InternalReceive((BeltevoProtocolWithPNResponse)response);
        }

        private void InternalReceive(BeltevoProtocolWithPNResponse response)
        {
			using (MemoryStream memStream = new MemoryStream())
			{
				int attempt = 0;
				bool wasResponded = false;

				while (!wasResponded)
				{
					CommunicationLog.Append(LogTypeEnum.Development, new StringBuilder().AppendLine(string.Format("BeltevoProtocolWithPN.InternalReceive: Attempt {0} from {1} (Configuration.NumOfIgnoredUnexpectedResponses)", attempt + 1, ((BeltevoProtocolWithPNConfiguration)Configuration).NumOfIgnoredUnexpectedResponses))
						.AppendLine("Response").AppendTextWithIndent(response.ToDebugString())
						.ToString());
					
					// Every attempt, including those after a discarded frame, starts by searching
					// for a new frame-detect byte.
					SkipToFrameDetect(memStream);

					int timeoutReadByte = ((BeltevoProtocolWithPNConfiguration)Configuration).TimeoutCharToChar;

					using (MemoryStream memFirstPartOfPacket = new MemoryStream())
					{
						//Cobs encoded signs that encodes length of packet
						memFirstPartOfPacket.WriteByte(COBSCodec.FrameDetect);

						// Byte 0 is the frame-detect byte already consumed by the search. Eleven
						// more encoded bytes are read, enough for GetDataLength to decode the nine
						// header bytes that end with the length field.
						for (int i = 1; i < 12; i++)
						{
							memFirstPartOfPacket.WriteByte(ReadByte(memStream, timeoutReadByte, DevCommErrorEnum.ReadTimeoutDuringPacket));
						}

						//now we can get length of raw data
						try
						{
							// The raw length is nine header bytes, then the data, then a two-byte
							// CRC; with 5 data bytes this gives 16.
							response.Packet.ExpectedPacketLength = 9 + ((BeltevoProtocolsPacketBuilder)packetBuilder).GetDataLength(memFirstPartOfPacket.ToArray()) + 2;
						}
						catch (DevCommException)
						{
							throw;
						}
						catch (Exception ex)
						{
							throw DevCommException.Create(ex, DevCommErrorEnum.GetDataLengthFailed);
						}

						//Read full packet
						for (int i = 12; i < response.Packet.ExpectedPacketLength; i++)
						{
							memFirstPartOfPacket.WriteByte(ReadByte(memStream, timeoutReadByte, DevCommErrorEnum.ReadTimeoutDuringPacket));
						}

						response.Packet.CobsEncodedRawPacket = memFirstPartOfPacket.ToArray();

						//ERROR packets shall be also parsed here
						while (ParsePacketWithCommExcCatching(this.packetBuilder, response.Packet) != PacketBuilderResultEnum.Ok)
						{
							memFirstPartOfPacket.WriteByte(this.ReadByte(memStream, timeoutReadByte, DevCommErrorEnum.ReadTimeoutDuringPacket));
							response.Packet.CobsEncodedRawPacket = memFirstPartOfPacket.ToArray();
						}

						//Unexpected packet
						if ((response.RequestPacketNumber != response.PacketWithPN.PacketNumber) ||
							(response.Packet.Sender != GetSender()))
						{							
							attempt++;

							if (attempt >= ((BeltevoProtocolWithPNConfiguration)Configuration).NumOfIgnoredUnexpectedResponses)
							{
                                // The packet number is checked first, so a frame wrong in both
                                // fields is reported as UnexpectedPacketNumber.
                                if (response.RequestPacketNumber != response.PacketWithPN.PacketNumber)
                                {
                                    throw DevCommException.Create(DevCommErrorEnum.UnexpectedPacketNumber);
                                }
                                else if (response.Packet.Sender != GetSender())
                                {
                                    throw DevCommException.Create(DevCommErrorEnum.UnexpectedSender);
                                }
                                else
                                {
                                    throw new InvalidOperationException("Internal exception: Uncatched error type when testing NumOfIgnoredUnexpectedResponse");
                                }
							}
						}
						else
						{
							wasResponded = true;
						}
					}
				}
			}
        }

		/// <summary>
		/// Hledá FrameDetect v proudu dat. První byte se čte s timeoutem TimeoutFrameDetect, další
		/// nejvýše FrameDetectMaxIllegalChars bytů s timeoutem TimeoutCharToChar. Pokud FrameDetect
		/// není nalezen, je hlášena chyba.
		/// </summary>
		/// <param name="mem"></param>
		private void SkipToFrameDetect(MemoryStream mem)
        {
			int timeoutReadByte = ((BeltevoProtocolWithPNConfiguration)Configuration).TimeoutFrameDetect;

            // This first read uses TimeoutFrameDetect and its own error code, so silence before
            // any frame is reported differently from a timeout among stray bytes.
            if (ReadByte(mem, timeoutReadByte, DevCommErrorEnum.ReadTimeoutDuringSearchForFrameDetect) == COBSCodec.FrameDetect)
            {
                return;
            }

			timeoutReadByte = ((BeltevoProtocolWithPNConfiguration)Configuration).TimeoutCharToChar;

			int i = 1;
			// Example: with FrameDetectMaxIllegalChars 3, at most four bytes are read in total
			// before GeneralTimeoutSearchFrameDetect is thrown. A limit of 0 makes one wrong first
			// byte fatal.
			while (i <= ((BeltevoProtocolWithPNConfiguration)Configuration).FrameDetectMaxIllegalChars)
			{
                if (ReadByte(mem, timeoutReadByte, DevCommErrorEnum.TimeoutSearchFrameDetect) == COBSCodec.FrameDetect)
				{
					return;
				}
				
				i++;
            }

			throw DevCommException.Create(DevCommErrorEnum.GeneralTimeoutSearchFrameDetect);
        }
        #endregion

        #region Auxiliary methods
        /// <summary>
        /// Library exceptions pass through unchanged, and other exceptions become
        /// PacketParseFailed.
        /// </summary>
        private PacketBuilderResultEnum ParsePacketWithCommExcCatching(PacketBuilder packetBuilder, Packet packet)
        {
            try
            {
                return packetBuilder.ParsePacket(packet);
            }
            catch (DevCommException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw DevCommException.Create(ex, DevCommErrorEnum.PacketParseFailed);
            }
        }
        #endregion

		#region Abstract members
		public abstract DevType DevTypeForDevErrorResponse { get; }
		/// <summary>
		/// Sender value that a received frame must carry for InternalReceive to accept it.
		/// </summary>
		protected abstract int GetSender();
		#endregion
    }
}
