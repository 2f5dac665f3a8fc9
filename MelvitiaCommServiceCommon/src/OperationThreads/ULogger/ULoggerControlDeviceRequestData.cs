/*
 * Carries a single device-control action as a serializable request.
 */
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    [DataContract]
    public class ULoggerControlDeviceRequestData : ULoggerRequestData
    {
        [DataMember]
        public ULoggerControlDeviceEnum Action { get; set; }
    }
}
