using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Ancestor for commeter operation response data.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CommeterPingResponseData))]
    [KnownType(typeof(CommeterReadRTCResponseData))]
    [KnownType(typeof(CommeterReadConfResponseData))]
    [KnownType(typeof(CommeterReadDataMemoryResponseData))]
    [KnownType(typeof(CommeterWriteConfResponseData))]
    [KnownType(typeof(CommeterReadCurrentDevStatesResponseData))]
    public class CommeterResponseData : OpResponseData
    { }
}
