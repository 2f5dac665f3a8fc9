/*
 * Turns a device-type and op-type pair into a new, unstarted op thread. Create looks the pair up
 * in a fixed table and calls its factory with the ticket, the command table and the device. The
 * caller then wires and starts the thread.
 */
using System;
using System.Collections.Generic;
using Melvitia.CommService.Common;
using Melvitia.CommService.Logic.OperationThreads;
using Melvitia.CommService.Logic.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Types;

namespace Melvitia.CommService
{
    /// <summary>
    /// Picks the op thread for (DevType, OpType); only the ULogger has op threads.
    /// </summary>
    public static class OperationRouter
    {
        /// <summary>
        /// Adding an operation means adding one entry here. Keys are value tuples compared by
        /// value, and every entry is for uLogger, so any other device type has no route.
        /// </summary>
        private static readonly Dictionary<(DevType, OpType), Func<uint, CmdsTable, DeviceIdent, ULoggerOpThread>> Routes =
            new Dictionary<(DevType, OpType), Func<uint, CmdsTable, DeviceIdent, ULoggerOpThread>>
            {
                { (DevType.uLogger, OpType.Ping), (ticket, table, dev) => new ULoggerPingOpThread(ticket, table, dev) },
                { (DevType.uLogger, OpType.ReadConfigration), (ticket, table, dev) => new ULoggerReadConfigurationOpThread(ticket, table, dev) },
                { (DevType.uLogger, OpType.KeepEditConfFromPcMode), (ticket, table, dev) => new ULoggerKeepEditConfFromPcModeOpThread(ticket, table, dev) },
                { (DevType.uLogger, OpType.DeactAlarms), (ticket, table, dev) => new ULoggerDeactAlarmsThd(ticket, table, dev) },
                { (DevType.uLogger, OpType.EraseWholeDataMemory), (ticket, table, dev) => new ULoggerFlashEraseOpThread(ticket, table, dev) },
                { (DevType.uLogger, OpType.EnterServiceMode), (ticket, table, dev) => new ULoggerEnterServiceModeOpThread(ticket, table, dev) },
                { (DevType.uLogger, OpType.ControlDevice), (ticket, table, dev) => new ULoggerControlDeviceThd(ticket, table, dev) },
                { (DevType.uLogger, OpType.Login), (ticket, table, dev) => new ULoggerLoginOpThread(ticket, table, dev) },
            };

        /// <summary>
        /// The op thread, not started; ArgumentException when the pair has none.
        /// </summary>
        public static ULoggerOpThread Create(DeviceIdent dev, OpType opType, uint ticket, CmdsTable cmdsTable)
        {
            if (dev == null)
            {
                // Checked before dev.DevType is read; ArgumentNullException derives from
                // ArgumentException, so Guard reports it as an OperationExcDetail fault.
                throw new ArgumentNullException("dev");
            }

            // For example, (uLogger, Ping) yields a ULoggerPingOpThread, while the same op for any
            // other device type throws here.
            if (!Routes.TryGetValue((dev.DevType, opType), out var create))
            {
                throw new ArgumentException($"No operation {opType} for device type {dev.DevType}");
            }

            return create(ticket, cmdsTable, dev);
        }
    }
}
