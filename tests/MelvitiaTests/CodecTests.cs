using System;
using System.Linq;
using Melvitia.UsbHid;
using Melvitia.Utils.CalcUtils;
using Xunit;

namespace MelvitiaTests
{
    public class CodecTests
    {
        [Fact]
        public void Crc16_IsCcittFalse()
        {
            byte[] check = System.Text.Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0x29B1, Crc16.CalcCRC16(new byte[] { 0xAA }.Concat(check).ToArray(), 1, 9));
        }

        /// <summary>
        /// Frames with zeros, frame-detect bytes, runs of 254 and more non-zero bytes and a zero at
        /// the end: the encoding holds 58 only at index 0 and decodes back exactly.
        /// </summary>
        [Theory]
        [InlineData(0, 0)]
        [InlineData(20, 1)]
        [InlineData(254, 2)]
        [InlineData(600, 3)]
        public void Cobs_RoundTripsWithoutFrameDetectInside(int length, int seed)
        {
            var random = new Random(seed);
            byte[] raw = Enumerable.Range(0, length).Select(i => i % 300 < 255 ? (byte)(1 + i % 255) : (byte)random.Next(256)).ToArray();
            if (length > 0) { raw[length / 2] = 58; raw[length - 1] = 0; }

            byte[] encoded = COBSCodec.EncodeAndPrependFrameDetect(raw);

            Assert.Equal(58, encoded[0]);
            Assert.DoesNotContain((byte)58, encoded.Skip(1));
            Assert.Equal(raw, COBSCodec.DecodePacket(encoded));
        }

        /// <summary>
        /// A growing frame decodes shorter than the raw frame until its last byte, never longer;
        /// eleven encoded bytes give the nine header bytes.
        /// </summary>
        [Fact]
        public void Cobs_DecodesIncompleteFrameAsFarAsItGoes()
        {
            byte[] raw = { 1, 5, 19, 0, 0, 0, 0, 0, 2, 7, 0, 0x12, 0x00 };
            byte[] encoded = COBSCodec.EncodeAndPrependFrameDetect(raw);

            for (int n = 2; n < encoded.Length; n++)
            {
                byte[] part = COBSCodec.DecodePacket(encoded.Take(n).ToArray());
                Assert.True(part.Length < raw.Length);
                Assert.Equal(raw.Take(part.Length), part);
            }

            COBSCodec.Decode(encoded, 1, 11, out byte[] header);
            Assert.True(header.Length >= 9);
        }

        [Fact]
        public void Cobs_FrameDetectInsideFrame_Throws()
        {
            byte[] encoded = COBSCodec.EncodeAndPrependFrameDetect(new byte[] { 1, 2, 3, 4 });
            encoded[3] = 58;
            Assert.Throws<CobsDecodeFrameDetectFoundException>(() => COBSCodec.DecodePacket(encoded));
        }
    }
}
