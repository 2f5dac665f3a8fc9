/*
 * Returns the identification found by an autodetection ping. DevIdent is publicly settable and may
 * be left null.
 */
using System.Linq;
using System.Runtime.Serialization;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService.Common.OperationThreads.UnknownDevice
{
    [DataContract]
    public class AutodetectPingResponseData : OpResponseData
    {
        [DataMember]
        /// <summary>
        /// Returned device identification from ping.
        /// </summary>
        public DeviceIdent DevIdent { get; set; }
    }
}
