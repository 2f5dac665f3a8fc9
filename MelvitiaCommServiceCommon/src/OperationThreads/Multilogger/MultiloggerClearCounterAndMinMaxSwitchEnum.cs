using System;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    /// <summary>
    /// Type of data to be cleared.
    /// </summary>
    public enum MultiloggerClearCounterAndMinMaxSwitchEnum
    {
        /// <summary>
        /// Clear AlarmCounter2 and MaxConsecAlarmCounter2.
        /// </summary>
        ClearCounter,

        /// <summary>
        /// Clear (set to 0) sensor min and max values.
        /// </summary>
        ClearMinMaxValues
    }
}
