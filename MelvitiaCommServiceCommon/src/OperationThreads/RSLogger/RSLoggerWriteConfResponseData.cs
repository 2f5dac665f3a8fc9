/*
 * The response to an RSLogger configuration write. It carries only a data-memory read result,
 * which the constructor stores as passed without a null check.
 */
using System.Runtime.Serialization;
using Melvitia.CommService.Common.Common;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    /// <summary>
    /// Write conf response data class.
    /// </summary>
    [DataContract]
    public class RSLoggerWriteConfResponseData : RSLoggerResponseData
    {
        [DataMember]
        public RSLoggerReadDataMemoryResponseData ReadDataMemoryResponseData { get; private set; }

        public RSLoggerWriteConfResponseData(RSLoggerReadDataMemoryResponseData readDataMemoryResponseData)
        {
            this.ReadDataMemoryResponseData = readDataMemoryResponseData;
        }
    }
}
