using System.Collections.Generic;

namespace Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol
{
    public enum Job
    {
        READ,
        WRITE,
        RESET,
    }

    /// <summary>
    /// Flash areas of the module.
    /// </summary>
    public enum AreaEnum
    {
        Setup,
        Network,
    }

    /// <summary>
    /// Module versions; each resets with its own two bytes.
    /// </summary>
    public enum VersionEnum
    {
        V1,
        V2,
    }

    public static class AreaHelper
    {
        /// <summary>
        /// The area number that goes into the low nibble of header byte 3.
        /// </summary>
        public static byte AreaToNumber(AreaEnum area)
        {
            return (byte)((int)area + 1);
        }
    }

    /// <summary>
    /// Headers and lengths of the flash frames; the values are this service's choice.
    /// </summary>
    public static class Consts
    {
        public static readonly byte[] READ_HEADER_MASK = { 0x00, 0x00, 0x00, 0xE0 };
        public static readonly byte[] WRITE_HEADER_MASK = { 0x00, 0x00, 0x00, 0xF0 };
        public static readonly byte[] RESET_HEADER = { 0x00, 0x00, 0x00, 0xA0 };
        public static readonly byte[] READ_HEADER_REPLY_MASK = { 0x00, 0x00, 0x00, 0xE8 };
        public static readonly byte[] WRITE_HEADER_REPLY_MASK = { 0x00, 0x00, 0x00, 0xF8 };

        public static readonly IDictionary<AreaEnum, int> AREA_LENS = new Dictionary<AreaEnum, int>
        {
            { AreaEnum.Setup, 128 }, { AreaEnum.Network, 64 },
        };

        public static readonly IDictionary<VersionEnum, byte[]> RESET_DATA = new Dictionary<VersionEnum, byte[]>
        {
            { VersionEnum.V1, new byte[] { 0x00, 0x01 } }, { VersionEnum.V2, new byte[] { 0x00, 0x02 } },
        };
    }
}
