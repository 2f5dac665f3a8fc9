using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Ancestor for Commeter request data.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CommeterWriteRTCRequestData))]
    [KnownType(typeof(CommeterReadConfRequestData))]
    [KnownType(typeof(CommeterWriteConfRequestData))]
    [KnownType(typeof(CommeterSetBaterryExchangeRequestData))]
    public class CommeterRequestData : OpRequestData
    { }
}
