/*
 * Identifies a device by type, optional serial number and link, with value equality over all
 * three. The link is compared through its own full Equals, and two null links count as equal.
 */
using System.Runtime.Serialization;
using Melvitia.Types;

namespace Melvitia.CommunicationLibrary.DeviceIdentification
{
    /// <summary>
    /// A device: its type, its serial number when known, and the link it is reached by.
    /// </summary>
    [DataContract]
    public class DeviceIdent
    {
        [DataMember] public DevType DevType { get; set; }
        [DataMember] public int? SerialNumber { get; set; }
        [DataMember] public ConnectionIdent ConnIdent { get; set; }

        public override bool Equals(object obj)
        {
            return obj is DeviceIdent other && other.DevType == DevType && other.SerialNumber == SerialNumber && Equals(other.ConnIdent, ConnIdent);
        }

        public override int GetHashCode()
        {
            // A missing serial hashes like 0, though Equals still tells null from 0.
            return ((int)DevType * 397) ^ (SerialNumber ?? 0) ^ (ConnIdent == null ? 0 : ConnIdent.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format("{0} SN {1} on {2}", DevType, SerialNumber, ConnIdent);
        }
    }
}
