using System;

namespace Melvitia.CommService.Common
{
    /// <summary>
    /// The common ping result, so callers can handle any device type the same way.
    /// </summary>
    public interface IPingResponseData
    {
        /// <summary>
        /// Gets serial number of detected device.
        /// </summary>
        int SerialNumber { get; }

        /// <summary>
        /// Gets text description of detected device.
        /// </summary>
        string DeviceDescription { get; }

        /// <summary>
        /// Gets device kind as raw number with binary fags.
        /// </summary>
        UInt16 Kind { get; }
    }
}
