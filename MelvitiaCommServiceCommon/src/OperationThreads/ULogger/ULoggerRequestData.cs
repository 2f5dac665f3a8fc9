/*
 * Common base for all request types of this device family.
 */
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// DataContractSerializer can deserialize only the derived types listed here where this base
    /// type is declared. A new subtype must be added to the list, or messages carrying it fail to
    /// deserialize.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ULoggerReadConfRequestData))]
    [KnownType(typeof(ULoggerWriteToRtcRequestData))]
    [KnownType(typeof(ULoggerKeepEditConfFromPcModeRequestData))]
    [KnownType(typeof(ULoggerReadCurrentMeasuredDataRequestData))]
    [KnownType(typeof(ULoggerDeactAlarmsRequestData))]
    [KnownType(typeof(ULoggerClearCounterAndMinMaxValuesRequestData))]
    [KnownType(typeof(ULoggerControlDeviceRequestData))]
    [KnownType(typeof(ULoggerServiceReadRequestData))]
    [KnownType(typeof(ULoggerEnterServiceModeRequestData))]
    [KnownType(typeof(ULoggerServiceWriteRequestData))]
    [KnownType(typeof(ULoggerLoginRequestData))]
    [KnownType(typeof(ULoggerFlashEraseRequestData))]
    public class ULoggerRequestData : OpRequestDataWithSecureCommCredentials
    {
    }
}
