using System;
using System.Linq;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    /// <summary>
    /// What to write from RSLogger RTC.
    /// </summary>
    public enum RSLoggerWriteRTCWhatToWriteEnum
    {
        /// <summary>
        /// Write only DateTime.
        /// </summary>
        DateTime,

        /// <summary>
        /// Write only DelayedStart.
        /// </summary>
        DelayedStart,

        /// <summary>
        /// Write both, DateTime and DelayedStart. In DalayedStart, 00:00 -> digital output will be disabled (no delay).
        /// </summary>
        Both
    }
}
