/*
 * Common base for all response types of this device family.
 */
using System.Runtime.Serialization;
using Melvitia.Exceptions;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// The KnownType list names every subtype that can be deserialized where this base type is
    /// declared. A new response type missing from it fails to deserialize.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ULoggerPingResponseData))]
    [KnownType(typeof(ULoggerReadCurrentDevStatesResponseData))]
    [KnownType(typeof(ULoggerReadFromRtcResponseData))]
    [KnownType(typeof(ULoggerReadConfResponseData))]
    [KnownType(typeof(ULoggerReadDataMemoryResponseData))]
    [KnownType(typeof(ULoggerWriteConfResponseData))]
    [KnownType(typeof(ULoggerReadCurrentMeasuredDataResponseData))]
    [KnownType(typeof(ULoggerServiceReadResponseData))]
    [KnownType(typeof(ULoggerReadRawDataResponseData))]
    [KnownType(typeof(ULoggerLoginResponseData))]
    public class ULoggerResponseData : OpResponseData
    {
    }
}
