using System;
using System.Runtime.Serialization;


namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Object containing response from service to the client.
    /// </summary>
    [DataContract]
    public class CommeterReadDataMemoryResponseData :
        CommeterResponseData, IRecordsResponseData
    {
        /// <summary>
        /// received data - records
        /// </summary>
        [DataMember]
        public byte[] Data { get; set; }

        /// <summary>
        /// Gets read config data.
        /// </summary>
        [DataMember]
        public CommeterReadConfResponseData ReadConfData { get; set; }

        /// <summary>
        /// Status word bytes in the same hi/lo split that the ping response uses.
        /// </summary>
        [DataMember]
        public byte StatusWordHi { get; set; }

        [DataMember]
        public byte StatusWordLo { get; set; }
    }
}
