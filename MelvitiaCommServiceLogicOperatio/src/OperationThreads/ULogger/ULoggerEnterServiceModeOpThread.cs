/*
 * Switches a ULogger into a service mode with command 4 at the zero address. The 9-byte payload
 * proves knowledge of the nonce NB from the last start-comm response: its first 8 bytes are NB
 * XORed with 0xa3 and the ninth is the mode code. Body therefore needs a prior start-comm whose
 * response data is still current.
 */
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    public class ULoggerEnterServiceModeOpThread : ULoggerOpThread
    {
        public ULoggerEnterServiceModeOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "ULoggerEnterServiceMode";
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(ULoggerEnterServiceModeRequestData);
        }

        /// <summary>
        /// Uses as, so a request object of the wrong type gives null and the first RequestData.Mode
        /// access throws NullReferenceException.
        /// </summary>
        private ULoggerEnterServiceModeRequestData RequestData => requestData as ULoggerEnterServiceModeRequestData;

        protected override void Body()
        {
            // Layout: bytes 0 to 7 hold the masked nonce and byte 8 holds the mode (1
            // ActualValues, 2 OperationStatus, 3 Refresh).
            byte[] requestData = new byte[9];
            // xor byted nonce
            for (int i = 0; i < 8; i++)
            {
                // NB must have at least 8 bytes; for example NB[0] = 0x10 is sent as 0x10 ^ 0xa3 =
                // 0xB3.
                requestData[i] = (byte)(LastStartCommResponseData.NB[i] ^ 0xa3);
            }
            switch (RequestData.Mode)
            {
                case ULoggerEnterServiceModeEnum.ActualValues: requestData[8] = 1; break;
                case ULoggerEnterServiceModeEnum.OperationStatus: requestData[8] = 2; break;
                case ULoggerEnterServiceModeEnum.Refresh: requestData[8] = 3; break;
                // Unsupported modes throw before the command is created, so nothing is sent with a
                // zero mode byte.
                default: throw new InvalidOperationException($"ULoggerEnterServiceModeOpThread.Body: Not supported RequestData.Mode: {RequestData.Mode}");
            }
            var cmd = CreateCmdForOkResponse(4, Consts.ADDRESS_ZERO, requestData);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
            {
                return;
            }
            SetOpSuccDone();
        }
    }
}
