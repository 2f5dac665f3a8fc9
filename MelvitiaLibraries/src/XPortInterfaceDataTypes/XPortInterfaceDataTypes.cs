using System.Runtime.Serialization;

namespace Melvitia.XPortInterfaceDataTypes
{
    /// <summary>
    /// An XPort module found by the Ethernet search: its address and port, and the serial number
    /// of the device behind it.
    /// </summary>
    [DataContract]
    public class XPortInterfaceItem
    {
        [DataMember] public string Address { get; set; }
        [DataMember] public int Port { get; set; }
        [DataMember] public int SerialNumber { get; set; }
    }

    /// <summary>
    /// The device behind an XPort module, found by its serial number: the module's address and
    /// port from the answer to the search (command 0x4E).
    /// </summary>
    [DataContract]
    public class Command0x4EItem
    {
        [DataMember] public string Address { get; set; }
        [DataMember] public int Port { get; set; }
        [DataMember] public int SerialNumber { get; set; }
    }
}
