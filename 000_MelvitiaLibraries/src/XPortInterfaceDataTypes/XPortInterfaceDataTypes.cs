using System.Runtime.Serialization;

namespace Melvitia.XPortInterfaceDataTypes
{
    /// <summary>
    /// An XPort module found by the Ethernet search.
    /// </summary>
    [DataContract]
    public class XPortInterfaceItem
    {
    }

    /// <summary>
    /// The device behind an XPort module, found by its serial number.
    /// </summary>
    [DataContract]
    public class Command0x4EItem
    {
    }
}
