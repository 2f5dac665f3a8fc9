/*
 * Carries the service mode to enter as a serializable request.
 */
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    [DataContract]
    public class ULoggerEnterServiceModeRequestData : ULoggerRequestData
    {
        [DataMember]
        public ULoggerEnterServiceModeEnum Mode { get; set; }
    }
}
