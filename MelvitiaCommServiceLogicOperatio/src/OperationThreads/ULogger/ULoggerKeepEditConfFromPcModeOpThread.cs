/*
 * Holds a ULogger in Beltevo setup mode while a PC edits its configuration. Body first enters
 * setup keeping and restarts communication. It reads the configuration only when forced or when
 * the device's NConf differs from the requested one. It then reports success with NConf and any
 * read configuration, and keeps the mode alive in a 20 ms polling loop until the thread is
 * terminated or a successor operation takes it over. On exit, a takeover cancels the op clients
 * and leaves the mode active; otherwise the mode is cancelled and, if success was never reported,
 * the failed operation is marked done.
 */
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;
using System;
using System.Threading;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    public class ULoggerKeepEditConfFromPcModeOpThread : ULoggerSetupActKeeperOpThread
    {
        public ULoggerKeepEditConfFromPcModeOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        private ULoggerKeepEditConfFromPcModeRequestData RequestData => (ULoggerKeepEditConfFromPcModeRequestData)requestData;

        protected override Type GetOpRequestDataType() { return typeof(ULoggerKeepEditConfFromPcModeRequestData); }

        protected override void Body()
        {
            // A true result returns before the try block, so none of the cleanup in the finally
            // block runs for a failed start.
            if (StartSetupActKeeping(SetupActEnum.BeltevoSetup)) { return; }

            bool succBodyDone = false;
            bool opUndertakenBySuccessor = false;
            try
            {
                if (StartComm(false)) { return; }
                ULoggerReadConfResponseData rcRd = null;
                // When NConf matches and no forced read is requested, rcRd stays null and the
                // response carries no configuration.
                if (RequestData.ReadConfNoMatterNConfEquals || LastStartCommResponseData.NConf != RequestData.NConf)
                {
                    // The nested read request needs the same credentials so that the start-comm
                    // done inside ReadConfigration can log in.
                    RequestData.readConfRequestData.SecureCommCredentials = RequestData?.SecureCommCredentials;
                    // The shared read routine gets this thread's helpers as delegates, including
                    // RefreshSetupActKeeping, so setup mode is refreshed during a long read; a
                    // true result ends Body through the finally block.
                    if (ULoggerReadConfigurationOpThread.ReadConfigration(GetLastStartCommResponseData, RequestData.readConfRequestData, GetTerminated,
                        WaitUntilCmdDoneWithSetErrorToOperation,
                        CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                        CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                        CreateStartCommCmd,
                        CreateTightlyCoupledHandlerOnlyCmd,
                        RefreshSetupActKeeping,
                        SetOpProgressRatio,
                        new ProgressBounds(),
                        false, out rcRd
                        )
                        ) { return; }

                }
                var respData = new ULoggerKeepEditConfFromPcModeResponseData();
                respData.NConf = LastStartCommResponseData.NConf;
                respData.readConfResponseData = rcRd;
                // Success is reported before the keep-alive loop, so the client gets its result
                // while setup mode is still being held.
                SetOpSuccDone(respData);
                succBodyDone = true;
                while (!Terminated && !opUndertakenBySuccessor)
                {
                    // Refresh is only sent once its 60 s interval has passed; the 20 ms sleep sets
                    // how quickly termination or a takeover is noticed.
                    Thread.Sleep(20);
                    if (RefreshSetupActKeeping()) { return; }
                    if (IsOpUndertakenBySuccessorOp(out opUndertakenBySuccessor)) { opUndertakenBySuccessor = false; }
                }
            }
            catch (Exception ex) { SetOpFailed(ex, false); return; }
            finally
            {
                // After a takeover the setup mode is left running for the successor; only the op
                // clients are cancelled.
                if (opUndertakenBySuccessor)
                {
                CancelAllOpClients();
                }
                else
                {
                    try
                    {
                        if (!opUndertakenBySuccessor)
                        {
                            // Sends the cancel code for the mode reported by the last start-comm;
                            // a failure here is recorded with SetOpFailed instead of escaping from
                            // the finally block.
                            CancelSetupActKeeping();
                        }
                    }
                    catch (Exception ex) { SetOpFailed(ex, false); }
                    finally { if (!succBodyDone) { SetFailedOpToDone(); } }
                }
            }
        }

        protected override string GetThreadName()
        {
            return "ULoggerKeepEditConfFromPcMode";
        }
    }
}
