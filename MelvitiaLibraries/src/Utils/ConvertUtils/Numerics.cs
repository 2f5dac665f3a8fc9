namespace Melvitia.Utils.ConvertUtils
{
    public static class Numerics
    {
        /// <summary>
        /// Two BCD digits: 0x23 gives 23. The high nibble is taken whole, so callers mask flag bits.
        /// </summary>
        public static int BcdToInt(byte b)
        {
            return (b >> 4) * 10 + (b & 0x0F);
        }

        /// <summary>
        /// A serial number of 8 BCD digits in 4 bytes, the first byte the highest: 12 34 56 78 gives
        /// 12345678.
        /// </summary>
        public static int BcdSnToInt(byte[] data, int offset)
        {
            int value = 0;
            for (int i = 0; i < 4; i++)
            {
                value = value * 100 + BcdToInt(data[offset + i]);
            }

            return value;
        }

        public static byte[] GetBytesBigEndian(ushort value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }
    }
}
