using System.Collections.Generic;

namespace Melvitia.CommunicationLibraryCommon.Protocols.CommeterProtocol
{
    /// <summary>
    /// Frame lengths by command code: code, length byte (total - 2), fields, checksum. Only these
    /// are pinned: request 6 is at least 6 bytes, 5 at least 5, 2 at least 4; reply 7 is 4 bytes
    /// (one data byte). The rest is this service's choice.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// 1 read RTC, 2 read register, 3 start, 4 stop, 5 read byte at address, 6 write byte at
        /// address, 7 erase data memory.
        /// </summary>
        public static readonly IDictionary<byte, int> REQ_CMD_LENS = new Dictionary<byte, int>
        {
            { 1, 3 }, { 2, 4 }, { 3, 3 }, { 4, 3 }, { 5, 5 }, { 6, 6 }, { 7, 3 },
        };

        /// <summary>
        /// Reply length for every request code; 0 = no reply.
        /// </summary>
        public static readonly IDictionary<byte, int> RESP_CMD_LENS = new Dictionary<byte, int>
        {
            { 1, 19 }, { 2, 4 }, { 3, 3 }, { 4, 0 }, { 5, 4 }, { 6, 3 }, { 7, 4 },
        };
    }
}
