/*
 * Runs the RSLogger exchange over the communication link. InternalSend builds the request with
 * RSLoggerPacketBuilder and writes the first five raw bytes, and InternalReceive reads the reply
 * byte by byte under configured timeouts. AfterSendHandler copies the request's command code and
 * Byte3 into the response; InternalReceive uses them to check the echoed command and to choose the
 * data length. A reply with an error status is read only up to its checksum and then returned.
 * CheckDeviceResponsedError turns that status into a device error, and
 * CanRepeatAfterDeviceRespondedError decides whether the attempt may be repeated.
 */
using System;
using System.IO;
using System.Linq;
using Melvitia.CommunicationLibraryCommon.Protocols.RSLoggerProtocol;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
	public class RSLoggerProtocol : Protocol	
	{
		public RSLoggerProtocol (Communication communication, ProtocolConfigration configuration) : base (communication, configuration)
		{
			packetBuilder = new RSLoggerPacketBuilder ();
		}

		protected override Type GetProtocolConfigurationType ()
		{
			return typeof (RSLoggerProtocolConfiguration);
		}
		
		protected override void InternalSend (Request request)
		{
			if (!(request is RSLoggerProtocolRequest)) {
				throw new ArgumentException ("request must be of RSLoggerProtocolRequest type");
			}
			var packet = (request as RSLoggerProtocolRequest).Packet;
			// DevCommExceptions pass through unchanged, and any other build failure is wrapped as
			// a packet-build error.
			try {
				packetBuilder.BuildPacket (packet);
				CommunicationLog.Append (ServiceUtils.LogTypeEnum.Debug, new System.Text.StringBuilder ()
					.AppendLine ("RSLoggerProtocol.InternalSend, After packet build")
					.AppendLine ("Packet").AppendTextWithIndent (packet.ToDebugString ()).ToString ());
			} catch (DevCommException) {
				throw;
			} catch (Exception ex) {
				throw DevCommException.Create (ex, DevCommErrorEnum.Error_PacketBuild);
			}
			
			comm.Write (packet.RawPacket, 0, 5);
		}
		
		/// <summary>
		/// Returns true when the status is an error status, after consuming its checksum, so the
		/// caller stops reading. Returns false when a normal reply follows. Throws an
		/// unexpected-response error if the status is unknown, if the command code has no entry in
		/// the data-length table, or if it differs from the request's command code.
		/// </summary>
		bool CheckCmdCodeAndStatusByte (RSLoggerResponsePacket packet, MemoryStream mem, byte requestCommandCode)
		{
			if (!Consts.ALL_STATUSES.Contains (packet.Status)) {
				throw DevCommException.Create (DevCommErrorEnum.Error_Unexpected_Response);
			}
			if (Consts.ERR_STATUSES.Contains (packet.Status)) {
				ReadAndVerifyCheckSum (packet, mem);
				return true;
			}
			if (!Consts.RESPONSES_DATA_LENGTHS.ContainsKey (packet.CommandCode)) {
				throw DevCommException.Create (DevCommErrorEnum.Error_Unexpected_Response);
			}
			if (packet.CommandCode != requestCommandCode) {
				throw DevCommException.Create (DevCommErrorEnum.Error_Unexpected_Response);
			}
			return false;
		}

		protected override void InternalReceive (Response response)
		{
			if (!(response is RSLoggerProtocolResponse)) {
				throw new ArgumentException ("response must be of RSLoggerProtocolResponse type");
			}
			var packet = (response as RSLoggerProtocolResponse).Packet;
			using (var mem = new MemoryStream ()) {
				// The first byte waits with the first-character timeout, and every later byte
				// waits with the character-to-character timeout.
				packet.CommandCode = ReadByte (mem, ((Configuration as RSLoggerProtocolConfiguration)).FirstCharToCharTimeout, DevCommErrorEnum.Error_Timeout_During_Receive);
				packet.Status = ReadByte (mem, ((Configuration as RSLoggerProtocolConfiguration)).ChartToCharTimeout, DevCommErrorEnum.Error_Timeout_During_Receive);
				if (CheckCmdCodeAndStatusByte (packet, mem, (response as RSLoggerProtocolResponse).RequestCommandCode)) {
					return;
				}
				// A table length of 0 means no data bytes are read and Data is left unset. Command
				// 3 with request Byte3 0x7F reads 128 data bytes instead of the table length.
				if (Consts.RESPONSES_DATA_LENGTHS[packet.CommandCode] > 0) {
					int len;
					if (packet.CommandCode == 3 && (response as RSLoggerProtocolResponse).RequestByte3 == 0x7F) {
						len = 128;
					} else {
						len = Consts.RESPONSES_DATA_LENGTHS[packet.CommandCode];
					}
					packet.Data = new byte[len];
					for (int i = 0; i < len; i++) {
						packet.Data [i] = ReadByte (mem, ((Configuration as RSLoggerProtocolConfiguration)).ChartToCharTimeout, DevCommErrorEnum.Error_Timeout_During_Receive);
					}
				}
				ReadAndVerifyCheckSum (packet, mem);

				// Command 6 gets two replies. The first must carry status 1. Then a second command
				// code and status are read with their own timeouts and checked the same way, and
				// that reply must end with status 0. Every other command must finish with status
				// 0.
				if ((response as RSLoggerProtocolResponse).RequestCommandCode != 6) {
					if (packet.Status != 0) {
						throw DevCommException.Create (DevCommErrorEnum.Error_Unexpected_Response);
					}
				} else {
					if (packet.Status != 1) {
						throw DevCommException.Create (DevCommErrorEnum.Error_Unexpected_Response);
					}
					packet.CommandCode = ReadByte (mem, ((Configuration as RSLoggerProtocolConfiguration)).EraseDataMem2ndResponseFirstCharToCharTimeout, DevCommErrorEnum.Error_Timeout_During_Receive);
					packet.Status = ReadByte (mem, ((Configuration as RSLoggerProtocolConfiguration)).EraseDataMem2ndResponseChartToCharTimeout, DevCommErrorEnum.Error_Timeout_During_Receive);
					// An error status in the second reply has had its checksum read; the error itself
					// is raised later by CheckDeviceResponsedError, as for the first reply.
					if (CheckCmdCodeAndStatusByte (packet, mem, (response as RSLoggerProtocolResponse).RequestCommandCode)) {
						return;
					}
					ReadAndVerifyCheckSum (packet, mem);
					if (packet.Status != 0) {
						throw DevCommException.Create (DevCommErrorEnum.Error_Unexpected_Response);
					}
				}
			}
		}
		
		void ReadAndVerifyCheckSum (RSLoggerResponsePacket packet, MemoryStream mem)
		{
			byte receivedCheckSum = ReadByte (mem, ((Configuration as RSLoggerProtocolConfiguration)).ChartToCharTimeout, DevCommErrorEnum.Error_Timeout_During_Receive);
			byte computedCheckSum = ComputeCheckSum (packet);
			if (receivedCheckSum != computedCheckSum) {
				throw DevCommException.Create (DevCommErrorEnum.Error_ChecksumValidation);
			}
		}
		
		/// <summary>
		/// InternalReceive reads these two values. If they are left unset they are 0, so any echoed
		/// command code other than 0 is rejected.
		/// </summary>
		public override void AfterSendHandler (Request request, Response response)
		{
			if (!(request is RSLoggerProtocolRequest)) {
				throw new ArgumentException ("Request must be of RSLoggerProtocolRequest type.");
			}
			if (!(response is RSLoggerProtocolResponse)) {
				throw new ArgumentException ("Request must be of RSLoggerProtocolResponse type.");
			}
			(response as RSLoggerProtocolResponse).RequestCommandCode = (request as RSLoggerProtocolRequest).Packet.CommandCode;
			(response as RSLoggerProtocolResponse).RequestByte3 = (request as RSLoggerProtocolRequest).Packet.Byte3;
		}

		public override bool CanRepeatAfterDeviceRespondedError (Response response, Melvitia.Exceptions.DevComm.DevCommException ex)
		{
			// The base result is not used. Repeating is allowed only if the response permits it
			// and its code list is empty or holds the exception's device error code. With the
			// RSLogger response defaults, that means code 2 only.
			base.CanRepeatAfterDeviceRespondedError (response, ex);
			return response.RepeatAttemptIfErrorResponseDetected 
				&& (response.ErrorResponseRepeatForResponseCodes.Any () == false
				|| response.ErrorResponseRepeatForResponseCodes.Any (x => x == ex.DeviceErrorResponseCode));
		}


		public override void CheckDeviceResponsedError (Response response)
		{
			// Responses that opted out of the check are accepted without looking at the status.
			// Otherwise an error status becomes an error-response exception built from that
			// status.
			if (!response.PerformErrorResponseCheck) {
				return;
			}
			if (!(response is RSLoggerProtocolResponse)) {
				throw new ArgumentException ("Illegal value of parameter response");
			}
			var RSResponse = response as RSLoggerProtocolResponse;
			if (Consts.ERR_STATUSES.Contains(RSResponse.Packet.Status)) {
				 throw DevCommException.CreateErrorResponse (RSResponse.Packet.Status, Types.DevType.RSLogger);
			}
			
		}
		
		/// <summary>
		/// Adds the command code, the status and the builder's checksum over Data as ints, then
		/// keeps the low byte. For example, command code 0x10 and status 0xF5 with no data give
		/// 0x105, which is returned as 0x05.
		/// </summary>
		public static byte ComputeCheckSum (RSLoggerResponsePacket packet)
		{
			int checkSum = 0;
			checkSum += packet.CommandCode;
			checkSum += packet.Status;
			
			if (packet.Data != null && packet.Data.Length > 0) {
				return (byte)(checkSum + RSLoggerPacketBuilder.ComputeCheckSum (packet.Data, 0, packet.Data.Length));
			} else {
				return (byte)checkSum;
			}
		}

	}
}
