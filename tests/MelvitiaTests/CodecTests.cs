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
    }
}
