using System;
using System.IO;

namespace Melvitia.UsbHid
{
    /// <summary>
    /// Thrown when the encoded part of a frame holds the frame-detect byte (58), the start of
    /// another frame.
    /// </summary>
    public class CobsDecodeFrameDetectFoundException : Exception
    {
        public CobsDecodeFrameDetectFoundException()
            : base("Frame detect byte found inside a COBS encoded frame.")
        {
        }
    }

    /// <summary>
    /// Consistent Overhead Byte Stuffing whose every encoded byte is XORed with the frame-detect
    /// byte 58 (':'): plain COBS never emits 0, so the encoded frame never holds 58 and a receiver
    /// can resynchronise on it. No delimiter follows a frame.
    /// </summary>
    public static class COBSCodec
    {
        public const byte FrameDetect = 58;

        /// <summary>
        /// Returns the frame-detect byte followed by the encoded raw bytes.
        /// </summary>
        public static byte[] EncodeAndPrependFrameDetect(byte[] raw)
        {
            var output = new MemoryStream();
            output.WriteByte(FrameDetect);

            int blockStart = 0;
            while (true)
            {
                // A block is up to 254 non-zero bytes; its code byte is its length + 1.
                int blockEnd = blockStart;
                while (blockEnd < raw.Length && raw[blockEnd] != 0 && blockEnd - blockStart < 254)
                {
                    blockEnd++;
                }

                int length = blockEnd - blockStart;
                output.WriteByte((byte)((length + 1) ^ FrameDetect));
                for (int i = blockStart; i < blockEnd; i++)
                {
                    output.WriteByte((byte)(raw[i] ^ FrameDetect));
                }

                if (blockEnd == raw.Length)
                {
                    break;
                }

                // A zero ends the block and is implied by the next code byte; a full block of 254
                // bytes implies none.
                blockStart = length == 254 ? blockEnd : blockEnd + 1;
            }

            return output.ToArray();
        }

        /// <summary>
        /// Decodes count encoded bytes from offset, as far as they go: a truncated frame gives its
        /// raw bytes so far, and the zero a block implies is given only once the next code byte is
        /// there.
        /// </summary>
        public static void Decode(byte[] src, int offset, uint count, out byte[] decoded)
        {
            var output = new MemoryStream();
            int end = offset + (int)count;
            int pos = offset;

            while (pos < end)
            {
                int code = Unmask(src[pos++]);
                int blockEnd = Math.Min(pos + code - 1, end);

                for (; pos < blockEnd; pos++)
                {
                    output.WriteByte((byte)Unmask(src[pos]));
                }

                if (code < 0xFF && pos < end)
                {
                    output.WriteByte(0);
                }
            }

            decoded = output.ToArray();
        }

        /// <summary>
        /// Decodes a frame whose index 0 is the frame-detect byte.
        /// </summary>
        public static byte[] DecodePacket(byte[] encodedIncludingFrameDetect)
        {
            Decode(encodedIncludingFrameDetect, 1, (uint)(encodedIncludingFrameDetect.Length - 1), out byte[] decoded);
            return decoded;
        }

        private static int Unmask(byte encoded)
        {
            if (encoded == FrameDetect)
            {
                throw new CobsDecodeFrameDetectFoundException();
            }

            return encoded ^ FrameDetect;
        }
    }
}
