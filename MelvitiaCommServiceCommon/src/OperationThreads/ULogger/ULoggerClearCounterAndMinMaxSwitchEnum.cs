using System;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{   
    /// <summary>
    /// Type of data to be cleared.
    /// </summary>
    public enum ULoggerClearCounterAndMinMaxSwitchEnum
    {
        /// <summary>
        /// Clear internal alarm counter and MaxConsecAlarmCounter.
        /// </summary>
        ClearCounter,

        /// <summary>
        /// Clear sensor min and max values and time marks.
        /// </summary>
        ClearMinMaxValues,        
    }
}
