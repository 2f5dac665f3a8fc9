using System;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Object containing response from service to the client.
    /// </summary>
    [DataContract]
    public class CommeterWriteConfResponseData : CommeterResponseData
    {
        /// <summary>
        /// Contains data memory data which were read before
        /// first write request. Contains data only if
        /// ReadMeasuredDataRequested property was true.
        /// </summary>
        [DataMember]
        public CommeterReadDataMemoryResponseData ReadDataMemoryResponseData { get; private set; }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="readDataMemoryResponseData">contains data memory data</param>
        public CommeterWriteConfResponseData(
            CommeterReadDataMemoryResponseData readDataMemoryResponseData)
        {
            // The argument can be null; it holds data only when ReadMeasuredDataRequested was set.
            ReadDataMemoryResponseData = readDataMemoryResponseData;
        }

    }
}
