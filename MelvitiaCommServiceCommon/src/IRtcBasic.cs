using System;
using System.Linq;

using Melvitia.CommService.Common.OperationThreads.Multilogger;

namespace Melvitia.CommService.Common
{
    /// <summary>
    /// The minimal RTC view; DtDevice holds a meaningful value only when ValidDtDevice is true.
    /// </summary>
    public interface IRtcBasic
    {
        /// <summary>
        /// Gets flag informing that voltage on device battery is below certain limit.
        /// true = device battery is lower than limit, i.e. device could loose data
        /// </summary>
        bool LowVoltageDetect { get; }

        ///<summary>
        ///true, if DtDevice is valid
        ///</summary>
        bool ValidDtDevice { get; }

        /// <summary>
        /// Gets current date and time in device RTC
        /// </summary>
        DateTime DtDevice { get; }

        /// <summary>
        /// Gets computer date and time,
        /// when date and time was read from device.
        /// </summary>
        DateTime DtCommService { get; }
    }
}
