using System;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    /// <summary>
    /// Type of data to be cleared.
    /// </summary>
    public enum RSLoggerClearCounterMinMaxAlarmIndicationSwitchEnum
    {
        /// <summary>
        /// Clear MaxConsecAlarmCounter2.
        /// </summary>
        ClearCounter,

        /// <summary>
        /// Clear Sensor Min and Max values.
        /// </summary>
        ClearMinMaxValues,

        /// <summary>
        /// Clear alarm indication.
        /// </summary>
        ClearAlarmIndication
    }
}
