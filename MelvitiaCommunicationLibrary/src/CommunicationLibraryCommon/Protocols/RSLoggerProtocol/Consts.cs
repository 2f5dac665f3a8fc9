using System.Collections.Generic;

namespace Melvitia.CommunicationLibraryCommon.Protocols.RSLoggerProtocol
{
    public static class Consts
    {
        /// <summary>
        /// 0 done, 1 busy (the first reply to the erase, command 6), 2 error.
        /// </summary>
        public static readonly IEnumerable<byte> ALL_STATUSES = new byte[] { 0, 1, 2 };
        public static readonly IEnumerable<byte> ERR_STATUSES = new byte[] { 2 };

        /// <summary>
        /// Data bytes of a reply by command code (this service's choice but 6, the erase, with
        /// none): 1 read RTC, 2 write RTC, 3 read memory block, 4 write configuration, 5 start,
        /// 6 erase data memory.
        /// </summary>
        public static readonly IDictionary<byte, int> RESPONSES_DATA_LENGTHS = new Dictionary<byte, int>
        {
            { 1, 16 }, { 2, 0 }, { 3, 16 }, { 4, 0 }, { 5, 0 }, { 6, 0 },
        };
    }
}
