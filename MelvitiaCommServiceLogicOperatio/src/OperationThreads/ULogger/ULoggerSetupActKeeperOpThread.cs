/*
 * Base class for ULogger operations that must hold the device in a setup mode.
 * StartSetupActKeeping requires that no setup mode is active, sends command 28 with the mode's
 * start code, and then restarts communication. RefreshSetupActKeeping resends the start code once
 * 60 s have passed since the last send, and CancelSetupActKeeping sends the cancel code. Refresh
 * and Cancel choose their code from the mode in the last start-comm response, not from the mode
 * passed to Start. Subclasses are expected to call Start, then poll Refresh, then Cancel.
 */
using Melvitia.CommService.Logic.OperationThreads;
using System;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    public abstract class ULoggerSetupActKeeperOpThread : ULoggerOpThread
    {
        public ULoggerSetupActKeeperOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// Minimum time in milliseconds between refresh sends.
        /// </summary>
        private const int SETUPACT_MODE_REFRESH_INTERVAL = 60 * 1000; // ms
        /// <summary>
        /// Environment.TickCount when the last start or refresh command was sent.
        /// </summary>
        private int lastSetupActRefreshTicks;

        protected bool StartSetupActKeeping(SetupActEnum mode)
        {
            // A non-zero value means the device already reports a setup mode, which is turned into
            // a matching operation error.
            if (LastStartCommResponseData.WhatSetupActSays != 0)
            {
                throw DevCommException.Create(SetupActHelper.SetupActEnumToOperationErrorEnum(LastStartCommResponseData.WhatSetupActSays));
            }
            else
            {
                byte pConf;
                switch (mode)
                {
                    // Codes are written as n - 2: start codes are 0 for BeltevoSetup and 6 for
                    // GasFreely, and the cancel codes below are 1 and 7.
                    case SetupActEnum.BeltevoSetup: pConf = 2 - 2; break;
                    case SetupActEnum.GasFreely: pConf = 8 - 2; break;
                    default: throw new ArgumentException();
                }
                lastSetupActRefreshTicks = Environment.TickCount;
                // A failed send returns true with setToDone passed as true; otherwise the
                // following start-comm result decides.
                if (SetSetupAct(pConf, true))
                {
                    return true;
                }
                else
                {
                    // Refresh and Cancel read the mode from
                    // LastStartCommResponseData.WhatSetupActSays, so they depend on the start-comm
                    // response obtained here.
                    return StartComm();
                }
            }
        }

        protected bool RefreshSetupActKeeping()
        {
            byte pConf;
            switch (LastStartCommResponseData.WhatSetupActSays)
            {
                case SetupActEnum.BeltevoSetup: pConf = 2 - 2; break;
                case SetupActEnum.GasFreely: pConf = 8 - 2; break;
                default: throw new InvalidOperationException();
            }
            {
                // Resends only when more than 60000 ms have elapsed: at 60001 ms the difference is
                // -1 and a refresh is sent, while at exactly 60000 ms nothing is sent yet.
                if (SETUPACT_MODE_REFRESH_INTERVAL - CommunicationLibrary.PhysicalLayer.Communication.GetElapsedTime(Environment.TickCount, lastSetupActRefreshTicks) < 0)
                {
                    lastSetupActRefreshTicks = Environment.TickCount;
                    // setToDone is false here, and a true result is passed back so the caller can
                    // stop its keep-alive loop.
                    if (SetSetupAct(pConf, false))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        protected bool SetSetupAct(byte pConf, bool setToDone)
        {
            // Command 28 at the zero address with the one-byte mode code; the wait helper's result
            // is returned unchanged.
            var cmd = CreateCmdForOkResponse(28, Consts.ADDRESS_ZERO, new byte[] { pConf });
            return WaitUntilCmdDoneWithSetErrorToOperation(cmd, setToDone);
        }

        protected void CancelSetupActKeeping()
        {
            byte pConf;
            switch (LastStartCommResponseData.WhatSetupActSays)
            {
                case SetupActEnum.BeltevoSetup: pConf = 3 - 2; break;
                case SetupActEnum.GasFreely: pConf = 9 - 2; break;
                default: throw new InvalidOperationException();
            }
            var cmd = CreateCmdForOkResponse(28, Consts.ADDRESS_ZERO, new byte[] { pConf });
            // Uses the plain wait, so a failure is raised below as an exception instead of being
            // set as an operation error.
            WaitUntilCmdDone(cmd);
            if (!cmd.SuccDone)
            {
                switch (pConf)
                {
                    // The exception names the mode whose cancel failed and wraps the command's own
                    // exception.
                    case 3 - 2: throw DevCommException.Create(cmd.CommException, DevCommErrorEnum.ULogger_Operation_CancelBeltevoSetupNotSucceeded);
                    case 9 - 2: throw DevCommException.Create(cmd.CommException, DevCommErrorEnum.ULogger_Operation_CancelGasFreelyNotSucceeded);
                    default: throw new InvalidOperationException();
                }
            }
        }
    }
}
