using System.Linq;
using Melvitia.CommService.Common.OperationThreads.Multilogger;


namespace Melvitia.CommService.Common
{
    /// <summary>
    /// Lets callers read the configuration and the RTC without knowing the device type.
    /// </summary>
    public interface IReadConfResponseData
    {
        /// <summary>
        /// Gets read data of device configuration.
        /// </summary>
        byte[] ConfData { get; }

        /// <summary>
        /// Get RTC  from device.
        /// </summary>
        IRtcBasic RtcBasic { get; }
    }
}
