/*
 * Serves all WCF clients from one shared op table and command table. Start, poll, result and
 * cancel calls run through Guard, which passes faults through unchanged and turns any other
 * exception into a typed fault via ToFault. A client starts an op with StartOp or
 * StartOpForMultiClientOps and gets a ticket. It polls that ticket with IsOpDone, then reads
 * GetOpResult or calls CancelOp. GetSerialPort probes every port in parallel against one shared
 * deadline.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Melvitia.CommService.Common;
using Melvitia.CommService.Logic.OperationThreads;
using Melvitia.CommService.Logic.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.Common;
using Melvitia.Exceptions.DevComm;
using Melvitia.Exceptions.Operation;

namespace Melvitia.CommService
{
    /// <summary>
    /// The service behind ICommServiceWcf: one op table and one command table for all clients.
    /// An operation error (no op for the pair, a request the op does not take, an unknown or
    /// unfinished ticket) is a fault with OperationExcDetail, a device-communication error one with
    /// DevCommExcDetail, anything else one with CommServiceFaultDetail.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CommServiceWcf : ICommServiceWcf, IDisposable
    {
        /// <summary>
        /// Total budget of a GetSerialPort call, shared by all ports rather than given to each one.
        /// </summary>
        private const int SerialPortOpenTimeoutMs = 1000;

        private readonly CmdsTable cmdsTable;
        private readonly OpTable opTable;

        public CommServiceWcf(ServiceSettings settings)
        {
            cmdsTable = new CmdsTable(settings.PhysicalLayerTimeouts, settings.BeltevoProtocolConfiguration);
            // The op table takes the command table, so the command table is built first; Dispose
            // releases them in the reverse order.
            opTable = new OpTable(cmdsTable);
        }

        public string[] GetSerialPort()
        {
            // All opens start at once on pool tasks so slow ports overlap; ToList makes every task
            // start before the deadline is taken.
            var opening = SerialPort.GetPortNames().Select(name => (Name: name, Task: Task.Run(() =>
            {
                using (var port = new SerialPort(name))
                {
                    port.Open();
                    port.Close();
                }
            }))).ToList();

            // Each Wait gets only what is left of the shared deadline. If the first port takes 700
            // ms, the next gets at most 300 ms, and after that Wait(0) only checks whether its
            // task has already finished.
            DateTime deadline = DateTime.Now.AddMilliseconds(SerialPortOpenTimeoutMs);
            return opening.Where(p =>
            {
                try
                {
                    // False on timeout. A task whose Open threw faults, so Wait raises
                    // AggregateException and that port is left out.
                    return p.Task.Wait(Math.Max(0, (int)(deadline - DateTime.Now).TotalMilliseconds));
                }
                catch (AggregateException)
                {
                    return false;
                }
            }).Select(p => p.Name).ToArray();
        }

        public List<DeviceIdent> GetUSBDevices()
        {
            return UsbDevices.Find();
        }

        public uint StartOp(DeviceIdent dev, OpType opType, OpRequestData requestData, uint clientTimeoutSec)
        {
            // Single-client start; the op thread itself is not needed here, only the ticket.
            return Guard(() => opTable.Start(dev, opType, requestData, clientTimeoutSec, out ULoggerOpThread _));
        }

        public bool StartOpForMultiClientOps(DeviceIdent dev, OpType opType, OpRequestData requestData, uint clientTimeoutSec,
            out uint ticket, out OpResponseData opResponseData)
        {
            ULoggerOpThread op = null;
            // op is set inside the lambda through StartOrJoin's out argument. If Guard throws, the
            // method is left before op is read, so it is never null below.
            ticket = Guard(() => opTable.StartOrJoin(dev, opType, requestData, clientTimeoutSec, out op));
            bool done = op.IsDone;
            // A finished but failed op returns true with null data; the client then gets its error
            // as a fault from GetOpResult with the ticket.
            opResponseData = done && !op.IsFailed ? op.Result : null;
            return done;
        }

        public bool IsOpDone(uint ticket, out double progressPercent)
        {
            // Get also refreshes the ticket's LastAsked, so polling keeps the sweeper from
            // dropping it. A ratio of 0.42 reports 42.
            ULoggerOpThread op = Guard(() => opTable.Get(ticket));
            progressPercent = op.ProgressRatio * 100;
            return op.IsDone;
        }

        public OpResponseData GetOpResult(uint ticket)
        {
            return Guard(() =>
            {
                ULoggerOpThread op = opTable.Get(ticket);
                if (!op.IsDone)
                {
                    // Guard turns this into an OperationExcDetail fault.
                    throw new InvalidOperationException("The operation of ticket " + ticket + " is not done");
                }

                if (op.IsFailed)
                {
                    // The op's stored error is converted here; the FaultException passes through
                    // Guard's first catch unchanged.
                    throw ToFault(op.Error);
                }

                return op.Result;
            });
        }

        public void CancelOp(uint ticket)
        {
            Guard(() =>
            {
                opTable.Cancel(ticket);
                // Dummy value so the call fits Guard's Func<T>.
                return 0;
            });
        }

        public DateTime Now()
        {
            return DateTime.Now;
        }

        public string GetOpTableDebugString()
        {
            return opTable.GetDebugString();
        }

        private static T Guard<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (FaultException)
            {
                // Rethrown as is, so an already typed fault is not wrapped again as
                // CommServiceFaultDetail.
                throw;
            }
            catch (Exception ex)
            {
                throw ToFault(ex);
            }
        }

        private static FaultException ToFault(Exception ex)
        {
            if (ex is DevCommException devComm)
            {
                var detail = new DevCommExcDetail { Message = devComm.Message, ErrorCode = devComm.ErrorCode };
                // The device's own error code is only filled in when the device answered with an
                // error.
                if (devComm.ErrorCode == DevCommErrorEnum.DeviceErrorResponse)
                {
                    detail.DeviceErrorResponseCode = devComm.DeviceErrorResponseCode;
                }

                return new FaultException<DevCommExcDetail>(detail, devComm.Message);
            }

            // Also covers ArgumentNullException from OperationRouter and the unknown-ticket
            // ArgumentException from OpTable.
            if (ex is ArgumentException || ex is InvalidOperationException)
            {
                return new FaultException<OperationExcDetail>(new OperationExcDetail { Message = ex.Message }, ex.Message);
            }

            return new FaultException<CommServiceFaultDetail>(new CommServiceFaultDetail { Message = ex.Message }, ex.Message);
        }

        public void Dispose()
        {
            // Ops are terminated before the commands they use are released.
            opTable.Dispose();
            cmdsTable.Dispose();
        }
    }
}
