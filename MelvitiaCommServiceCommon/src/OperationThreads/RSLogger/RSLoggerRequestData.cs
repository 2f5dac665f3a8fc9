using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    /// <summary>
    /// Each derived request is listed so it deserializes when sent typed as RSLoggerRequestData.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RSLoggerWriteRTCRequestData))]
    [KnownType(typeof(RSLoggerWriteConfRequestData))]
    [KnownType(typeof(RSLoggerSetBaterryExchangeRequestData))]
    public class RSLoggerRequestData : OpRequestData
    {
    }

    [DataContract]
    [KnownType(typeof(RSLoggerWriteConfResponseData))]
    [KnownType(typeof(RSLoggerReadDataMemoryResponseData))]
    [KnownType(typeof(RSLoggerReadRTCResponseData))]
    [KnownType(typeof(RSLoggerReadConfResponseData))]
    public class RSLoggerResponseData : OpResponseData
    {
    }

    /// <summary>
    /// The 512-byte configuration of an RSLogger, its firmware version and its clock.
    /// </summary>
    [DataContract]
    public class RSLoggerReadConfResponseData : RSLoggerResponseData, IReadConfResponseData
    {
        public RSLoggerReadConfResponseData()
        {
            // Starts as 512 zero bytes. DataContract deserialization skips constructors, so a
            // received ConfData holds whatever was sent.
            ConfData = new byte[512];
        }

        /// <summary>
        /// The private setter still lets the serializer fill it.
        /// </summary>
        [DataMember]
        public byte[] ConfData { get; private set; }

        [DataMember]
        public byte FwVer { get; set; }

        [DataMember]
        public RSLoggerReadRTCResponseData RTCResponseData { get; set; }

        /// <summary>
        /// Not a data member: it exposes RTCResponseData through IRtcBasic and is null whenever
        /// that is null.
        /// </summary>
        public IRtcBasic RtcBasic
        {
            get { return RTCResponseData; }
        }
    }
}
