/*
 * Logs in to a ULogger that requires secure communication and returns the logged-in user byte. The
 * ping-with-login sequence runs through ULoggerPingOpThread.PingWithLogin with this thread's
 * command helpers, optionally checking the device serial number. A device that does not request
 * secure communication is rejected afterwards with a not-supported-protocol error.
 */
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    public class ULoggerLoginOpThread : ULoggerOpThread
    {
        public ULoggerLoginOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        private ULoggerLoginRequestData RequestData => (ULoggerLoginRequestData)requestData;

        protected override Type GetOpRequestDataType()
        {
            return typeof(ULoggerLoginRequestData);
        }

        protected override string GetThreadName()
        {
            return "ULoggerLoginOpThread";
        }

        /// <summary>
        /// Body issues its own start-comm inside PingWithLogin, so the base class must not start
        /// communication first.
        /// </summary>
        protected override bool IsAutoStartCommNeeded()
        {
            return false;
        }

        protected override void Body()
        {
            if (ULoggerPingOpThread.PingWithLogin(
                RequestData,
                CreateStartCommCmd,
                CreateTightlyCoupledHandlerOnlyCmd,
                CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                WaitUntilCmdDoneWithSetErrorToOperation,
                out ULoggerPingResponseData pingResponse,
                true,
                out byte logUser,
                requestData?.StartCommSNCheckSkipRequested != true,
                DeviceIdent.SerialNumber ?? -1
                ))
            { return; }
            // PingWithLoginInternal succeeds without logging in when secure comm is not requested,
            // leaving logUser at 255, so that case is turned into an error here.
            if (!pingResponse.SecureCommRequested) { throw Exceptions.DevComm.DevCommException.Create(Exceptions.DevComm.DevCommErrorEnum.ULogger_Login_NotSupportedProtocol); }
            SetOpSuccDone(new ULoggerLoginResponseData() { LogUser = logUser });
        }
    }
}
