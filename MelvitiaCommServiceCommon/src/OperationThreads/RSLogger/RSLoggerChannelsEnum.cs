/*
 * Bit flags for RSLogger channels 1 to 6, combined with OR; All is 0x3F.
 */
using System;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    /// <summary>
    /// RSL channels.
    /// </summary>
    [Flags]
    public enum RSLoggerChannelsEnum
    {
        None = 0,
        Ch1 = 0x01,
        Ch2 = 0x02,
        Ch3 = 0x04,
        Ch4 = 0x08,
        Ch5 = 0x10,
        Ch6 = 0x20,
        All = Ch1 | Ch2 | Ch3 | Ch4 | Ch5 | Ch6,
    }
}
