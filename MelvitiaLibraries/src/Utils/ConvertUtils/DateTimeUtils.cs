using System;

namespace Melvitia.Utils.ConvertUtils
{
    public static class DateTimeUtils
    {
        private static readonly DateTime Epoch = new DateTime(2000, 1, 1);

        /// <summary>
        /// A device time: seconds since 2000-01-01 00:00 as a big-endian 32-bit number.
        /// </summary>
        public static DateTime BytesToDateTime(byte[] data, int offset)
        {
            uint seconds = (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
            return Epoch.AddSeconds(seconds);
        }
    }
}
