using System;
using System.Threading;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    /// <summary>
    /// Base of the ULogger operation threads: the run loop (start of communication, then Body),
    /// the commands through the CmdsTable, and the state the op table reads (done, progress,
    /// result or error).
    /// </summary>
    public abstract class ULoggerOpThread
    {
        /// <summary>
        /// Sender byte of the requests, the PC (Consts.ALLOWED_SENDER_REQUEST_VALUES).
        /// </summary>
        public const byte PcSender = 0x01;

        /// <summary>
        /// Start-comm command: code 1, zero sub-address, no data (this service's choice; the device
        /// stand-in answers the same code with its 56-byte ping frame).
        /// </summary>
        public const byte StartCommCmdCode = 0x01;

        private readonly CmdsTable cmdsTable;
        private Thread thread;
        private volatile bool terminated;

        protected OpRequestData requestData;

        protected ULoggerOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
        {
            OperationId = operationId;
            this.cmdsTable = cmdsTable;
            DeviceIdent = device;
        }

        public uint OperationId { get; private set; }

        protected DeviceIdent DeviceIdent { get; private set; }

        #region Op table side
        public bool IsDone { get; private set; }
        public bool IsFailed { get; private set; }
        public double ProgressRatio { get; private set; }
        public OpResponseData Result { get; private set; }
        public Exception Error { get; private set; }

        /// <summary>
        /// Checks the request (type, null, Verify) and starts the thread; throws ArgumentException
        /// for a request the operation cannot take.
        /// </summary>
        public void Start(OpRequestData opRequestData)
        {
            if (opRequestData == null)
            {
                if (!CanOpRequestDataBeNull())
                {
                    throw new ArgumentNullException("requestData", "The operation needs request data of type " + GetOpRequestDataType().Name);
                }
            }
            else
            {
                if (!GetOpRequestDataType().IsInstanceOfType(opRequestData))
                {
                    throw new ArgumentException("The operation needs request data of type " + GetOpRequestDataType().Name);
                }

                opRequestData.Verify();
            }

            requestData = opRequestData;
            thread = new Thread(Run) { IsBackground = true, Name = GetThreadName() };
            thread.Start();
        }

        public void Terminate()
        {
            terminated = true;
        }

        /// <summary>
        /// Waits for the thread to end; false when it is still running after timeoutMs.
        /// </summary>
        public bool Join(int timeoutMs)
        {
            return thread == null || thread.Join(timeoutMs);
        }

        /// <summary>
        /// Hooks of the op table: whether a successor op took this op over (true = stop, as an
        /// error) and the end of every client ticket of this op.
        /// </summary>
        public Func<bool> SuccessorOpUndertakes { get; set; }
        public Action CancelAllClients { get; set; }
        #endregion

        private void Run()
        {
            try
            {
                if (IsAutoStartCommNeeded() && StartComm())
                {
                    return;
                }

                Body();
            }
            catch (Exception ex)
            {
                SetOpFailed(ex, true);
            }
            finally
            {
                IsDone = true;
            }
        }

        protected abstract void Body();
        protected abstract string GetThreadName();

        protected virtual Type GetOpRequestDataType()
        {
            return typeof(ULoggerRequestData);
        }

        protected virtual bool CanOpRequestDataBeNull()
        {
            return false;
        }

        protected virtual bool IsAutoStartCommNeeded()
        {
            return true;
        }

        protected bool Terminated
        {
            get { return terminated; }
        }

        protected bool GetTerminated()
        {
            return terminated;
        }

        protected ULoggerPingResponseData LastStartCommResponseData { get; private set; }

        protected ULoggerPingResponseData GetLastStartCommResponseData()
        {
            return LastStartCommResponseData;
        }

        /// <summary>
        /// Ping with login when the device asks for it, and the check of the serial number unless
        /// the request skips it; true = failed.
        /// </summary>
        protected bool StartComm(bool setOpToDone = true)
        {
            if (ULoggerPingOpThread.PingWithLogin(requestData as OpRequestDataWithSecureCommCredentials,
                CreateStartCommCmd, CreateTightlyCoupledHandlerOnlyCmd, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                WaitUntilCmdDoneWithSetErrorToOperation, out ULoggerPingResponseData ping, setOpToDone,
                out byte _, requestData?.StartCommSNCheckSkipRequested != true, DeviceIdent.SerialNumber ?? -1))
            {
                return true;
            }

            LastStartCommResponseData = ping;
            return false;
        }

        #region Commands
        protected Command CreateStartCommCmd()
        {
            return new Command(DeviceIdent,
                new ULoggerProtocol.ULoggerProtocolRequest(PcSender, StartCommCmdCode, Consts.ADDRESS_ZERO, null),
                new ULoggerProtocol.ULoggerProtocolResponse
                {
                    ExpectedCmdCode = StartCommCmdCode,
                    ExpectedSubAddress = Consts.ADDRESS_ZERO,
                    ExpectedDataLength = 56,
                    AlternativeExpectedDataLengths = new[] { 60, 64 },
                });
        }

        protected Command CreateTightlyCoupledHandlerOnlyCmd()
        {
            return new Command(DeviceIdent, null, null);
        }

        protected Command CreateCmdForOkResponse(byte cmdCode, byte[] subAddress, byte[] data)
        {
            return new Command(DeviceIdent, new ULoggerProtocol.ULoggerProtocolRequest(PcSender, cmdCode, subAddress, data),
                new ULoggerProtocol.ULoggerProtocolResponse());
        }

        protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte cmdCode, byte[] subAddress, byte[] data, int expectedDataLength)
        {
            return new Command(DeviceIdent, new ULoggerProtocol.ULoggerProtocolRequest(PcSender, cmdCode, subAddress, data),
                new ULoggerProtocol.ULoggerProtocolResponse
                {
                    ExpectedCmdCode = cmdCode,
                    ExpectedSubAddress = (byte[])subAddress.Clone(),
                    ExpectedDataLength = expectedDataLength,
                });
        }

        protected void WaitUntilCmdDone(Command cmd)
        {
            cmdsTable.Execute(cmd, GetTerminated);
        }

        /// <summary>
        /// Runs the command; on its error the operation fails. True = failed or terminated.
        /// </summary>
        protected bool WaitUntilCmdDoneWithSetErrorToOperation(Command cmd, bool setOpToDone = true)
        {
            if (!cmdsTable.Execute(cmd, GetTerminated))
            {
                return true;
            }

            if (!cmd.SuccDone)
            {
                SetOpFailed(cmd.CommException, setOpToDone);
                return true;
            }

            return terminated;
        }
        #endregion

        #region Result
        protected void SetOpSuccDone()
        {
            SetOpSuccDone(null);
        }

        /// <summary>
        /// The result is there at once; the thread may run on.
        /// </summary>
        protected void SetOpSuccDone(OpResponseData data)
        {
            Result = data;
            ProgressRatio = 1;
            IsDone = true;
        }

        protected void SetOpFailed(Exception ex, bool setOpToDone)
        {
            Error = ex;
            IsFailed = true;
            if (setOpToDone)
            {
                IsDone = true;
            }
        }

        protected void SetFailedOpToDone()
        {
            IsDone = true;
        }

        protected void SetOpProgressRatio(double ratio)
        {
            ProgressRatio = ratio;
        }

        protected bool IsOpUndertakenBySuccessorOp(out bool undertaken)
        {
            undertaken = SuccessorOpUndertakes != null && SuccessorOpUndertakes();
            return false;
        }

        protected void CancelAllOpClients()
        {
            CancelAllClients?.Invoke();
        }
        #endregion
    }
}
