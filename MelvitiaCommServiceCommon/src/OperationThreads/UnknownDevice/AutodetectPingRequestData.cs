/*
 * Lists the device types to ping during autodetection. The order of the list is kept as sent, and
 * the class performs no checks, so a null or empty list passes here.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Melvitia.Types;

namespace Melvitia.CommService.Common.OperationThreads.UnknownDevice
{
    [DataContract]
    public class AutodetectPingRequestData : OpRequestData
    {
        /// <summary>
        /// Which devices should i ping?
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<DevType> OrderAndLimitList { get; set; }
    }
}
