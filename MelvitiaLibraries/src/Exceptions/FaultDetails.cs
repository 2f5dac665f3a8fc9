using System.Runtime.Serialization;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.Exceptions.Operation
{
    /// <summary>
    /// WCF fault detail of an operation error: no op for the device and op type, wrong request
    /// data, failed Verify, unknown ticket.
    /// </summary>
    [DataContract]
    public class OperationExcDetail
    {
        [DataMember] public string Message { get; set; }
    }
}

namespace Melvitia.Exceptions.Common
{
    /// <summary>
    /// WCF fault detail of an unexpected error of the service.
    /// </summary>
    [DataContract]
    public class CommServiceFaultDetail
    {
        [DataMember] public string Message { get; set; }
    }
}

namespace Melvitia.Exceptions.DevComm
{
    /// <summary>
    /// WCF fault detail of a device-communication error.
    /// </summary>
    [DataContract]
    public class DevCommExcDetail
    {
        [DataMember] public string Message { get; set; }
        [DataMember] public DevCommErrorEnum ErrorCode { get; set; }
        [DataMember] public byte? DeviceErrorResponseCode { get; set; }
    }
}
