using System.Linq;

namespace Melvitia.CommService.Common
{
    /// <summary>
    /// Shared by responses that carry raw record data used to build record files.
    /// </summary>
    public interface IRecordsResponseData
    {
        /// <summary>
        /// Gets record data from device.
        /// </summary>
        byte[] Data { get; }
    }
}
