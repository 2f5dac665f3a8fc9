using System;

namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol
{
    /// <summary>
    /// Sections of the ULogger configuration memory.
    /// </summary>
    [Flags]
    public enum MemSectionsEnum
    {
        None = 0,
        Standard = 1,
        ChannelsSetup = 2,
        ChannelsSetupAndStandard = Standard | ChannelsSetup,
    }
}
