using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Melvitia.CommService.Common;
using Melvitia.CommService.Logic.OperationThreads;
using Melvitia.CommService.Logic.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService
{
    /// <summary>
    /// The running operations under their tickets. Several tickets may share one op thread (the
    /// clients of a multi-client op); the op is terminated when its last ticket goes. A ticket
    /// that its client does not ask about within its clientTimeoutSec is dropped.
    /// </summary>
    public class OpTable : IDisposable
    {
        private const int SweepIntervalMs = 250;

        private class Entry
        {
            public ULoggerOpThread Op;
            public DeviceIdent Dev;
            public OpType OpType;
            public uint ClientTimeoutSec;
            public DateTime LastAsked;
        }

        private readonly Dictionary<uint, Entry> entries = new Dictionary<uint, Entry>();
        private readonly CmdsTable cmdsTable;
        private readonly Timer sweeper;
        private uint lastTicket;

        public OpTable(CmdsTable cmdsTable)
        {
            this.cmdsTable = cmdsTable;
            sweeper = new Timer(_ => DropSilentClients(), null, SweepIntervalMs, SweepIntervalMs);
        }

        /// <summary>
        /// Starts the op thread of the pair under a new ticket; ArgumentException for a pair with no
        /// op thread or a request it does not take.
        /// </summary>
        public uint Start(DeviceIdent dev, OpType opType, OpRequestData requestData, uint clientTimeoutSec, out ULoggerOpThread op)
        {
            lock (entries)
            {
                uint ticket = NewTicket();
                var started = OperationRouter.Create(dev, opType, ticket, cmdsTable);
                started.CancelAllClients = () => Drop(started);
                started.Start(requestData);
                op = started;
                return Add(ticket, op, dev, opType, clientTimeoutSec);
            }
        }

        /// <summary>
        /// A new ticket on the running op of the same type on the same device, else Start.
        /// </summary>
        public uint StartOrJoin(DeviceIdent dev, OpType opType, OpRequestData requestData, uint clientTimeoutSec, out ULoggerOpThread op)
        {
            lock (entries)
            {
                Entry running = entries.Values.FirstOrDefault(e => e.OpType == opType && e.Dev.Equals(dev) && !e.Op.Join(0));
                if (running == null)
                {
                    return Start(dev, opType, requestData, clientTimeoutSec, out op);
                }

                op = running.Op;
                return Add(NewTicket(), op, dev, opType, clientTimeoutSec);
            }
        }

        /// <summary>
        /// The op of the ticket, which its client has just asked about; ArgumentException for an
        /// unknown ticket.
        /// </summary>
        public ULoggerOpThread Get(uint ticket)
        {
            lock (entries)
            {
                Entry entry = Find(ticket);
                entry.LastAsked = DateTime.Now;
                return entry.Op;
            }
        }

        /// <summary>
        /// Drops the ticket; its op is terminated when no other ticket shares it.
        /// </summary>
        public void Cancel(uint ticket)
        {
            lock (entries)
            {
                Entry entry = Find(ticket);
                entries.Remove(ticket);
                if (!entries.Values.Any(e => e.Op == entry.Op))
                {
                    entry.Op.Terminate();
                }
            }
        }

        /// <summary>
        /// One line per ticket: ticket, device, op, state, progress.
        /// </summary>
        public string GetDebugString()
        {
            var text = new StringBuilder();
            lock (entries)
            {
                foreach (var pair in entries.OrderBy(p => p.Key))
                {
                    ULoggerOpThread op = pair.Value.Op;
                    string state = !op.IsDone ? "running" : op.IsFailed ? "failed: " + op.Error.Message : "done";
                    text.AppendLine($"{pair.Key}\t{pair.Value.Dev.DevType} {pair.Value.Dev.SerialNumber} {pair.Value.Dev.ConnIdent}\t{pair.Value.OpType}\t{state}\t{op.ProgressRatio * 100:0}%");
                }
            }

            return text.ToString();
        }

        private Entry Find(uint ticket)
        {
            if (!entries.TryGetValue(ticket, out Entry entry))
            {
                throw new ArgumentException("Unknown ticket " + ticket);
            }

            return entry;
        }

        private uint NewTicket()
        {
            do
            {
                lastTicket++;
            }
            while (lastTicket == 0 || entries.ContainsKey(lastTicket));

            return lastTicket;
        }

        private uint Add(uint ticket, ULoggerOpThread op, DeviceIdent dev, OpType opType, uint clientTimeoutSec)
        {
            entries.Add(ticket, new Entry { Op = op, Dev = dev, OpType = opType, ClientTimeoutSec = clientTimeoutSec, LastAsked = DateTime.Now });
            return ticket;
        }

        private void Drop(ULoggerOpThread op)
        {
            lock (entries)
            {
                foreach (uint ticket in entries.Where(p => p.Value.Op == op).Select(p => p.Key).ToList())
                {
                    entries.Remove(ticket);
                }
            }
        }

        private void DropSilentClients()
        {
            lock (entries)
            {
                DateTime now = DateTime.Now;
                foreach (uint ticket in entries.Where(p => (now - p.Value.LastAsked).TotalSeconds > p.Value.ClientTimeoutSec).Select(p => p.Key).ToList())
                {
                    Cancel(ticket);
                }
            }
        }

        public void Dispose()
        {
            sweeper.Dispose();
            lock (entries)
            {
                foreach (Entry entry in entries.Values)
                {
                    entry.Op.Terminate();
                }

                entries.Clear();
            }
        }
    }
}
