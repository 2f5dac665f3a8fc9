using System;

namespace Melvitia.Types
{
    /// <summary>
    /// A measured value.
    /// </summary>
    public class FloatAndState
    {
        public float Value { get; protected set; }
    }

    /// <summary>
    /// A measured value as the devices send it: an IEEE 754 single, big-endian, in 4 bytes.
    /// </summary>
    public class FloatAndStateCommon : FloatAndState
    {
        public FloatAndStateCommon(byte[] data, int offset)
        {
            byte[] bytes = new byte[4];
            Array.Copy(data, offset, bytes, 0, 4);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            Value = BitConverter.ToSingle(bytes, 0);
        }
    }
}
