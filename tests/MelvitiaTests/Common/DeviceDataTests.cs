/*
 * Decodes hand-built byte arrays with the ULogger, Multilogger, SgxSensor, Commeter and RSLogger
 * data classes and checks their request rules, without any link. Frames.Ping builds one ping frame
 * that several device tests reuse or cut down. Each test writes only the offsets under check and
 * leaves the rest zero. The tests pin field offsets and byte order (big-endian numbers, BCD
 * serials and clocks), the lengths at which constructors throw ArgumentOutOfRangeException, and
 * the bounds Verify enforces. They also pin the layout of the blocks the Msx helpers build for
 * record files.
 */
using System;
using System.Linq;
using System.Text;
using Melvitia.CommService.Common.OperationThreads.Commeter;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommService.Common.OperationThreads.SgxSensor;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Types;
using Xunit;

namespace MelvitiaTests.Common
{
    /// <summary>
    /// A ping frame as the Beltevo devices send it: Scom, Kind, BCD serial number 12345678, a
    /// 32-byte description, NB, FW, Fwx, NConf, SetupAct, CustID, SwApi.
    /// </summary>
    internal static class Frames
    {
        /// <summary>
        /// The default length 56 is the smallest frame ULogger accepts; setupAct lands at byte 53.
        /// </summary>
        public static byte[] Ping(int length = 56, byte setupAct = 2)
        {
            // Fields not set below stay zero, among them bytes 46 to 51 between NB and NConf.
            byte[] data = new byte[length];
            // Scom 1 and Kind 7.
            data[0] = 1; data[1] = 7;
            // BCD: the four bytes read as the decimal digits 12345678.
            new byte[] { 0x12, 0x34, 0x56, 0x78 }.CopyTo(data, 2);
            // The description starts at 6 and its 32 bytes run to 37, zero after "Logger A".
            Encoding.ASCII.GetBytes("Logger A").CopyTo(data, 6);
            // NB: bytes 38 to 45 hold 0xA0 to 0xA7.
            for (int i = 0; i < 8; i++) data[38 + i] = (byte)(0xA0 + i);
            // NConf 9 at 52 and SetupAct at 53.
            data[52] = 9; data[53] = setupAct;
            return data;
        }
    }

    public class ULoggerDataTests
    {
        [Fact]
        public void Ping_DecodesFrameOf56BytesOrMore()
        {
            // SetupAct 2 reads as BeltevoSetup; with this frame and second argument 1
            // SecureCommRequested is true.
            var ping = new ULoggerPingResponseData(Frames.Ping(), 1);
            Assert.Equal(12345678, ping.SerialNumber);
            Assert.Equal("Logger A", ping.DeviceDescription);
            Assert.Equal(Enumerable.Range(0xA0, 8).Select(i => (byte)i), ping.NB);
            Assert.Equal(9, ping.NConf);
            Assert.Equal(SetupActEnum.BeltevoSetup, ping.WhatSetupActSays);
            Assert.True(ping.SecureCommRequested);

            // A 60-byte frame still decodes, so ULogger takes 56 bytes or more; 55 throws below.
            var longer = new ULoggerPingResponseData(Frames.Ping(60, setupAct: 0), 0);
            Assert.Equal(12345678, longer.SerialNumber);
            Assert.Equal(SetupActEnum.None, longer.WhatSetupActSays);
            Assert.False(longer.SecureCommRequested);

            Assert.Throws<ArgumentOutOfRangeException>(() => new ULoggerPingResponseData(Frames.Ping(55), 0));
        }

        /// <summary>
        /// Device time at 10, alarm bits at 14 and 15, then 8 channel blocks of actual, minimum
        /// and maximum from 16, big-endian 4-byte floats each.
        /// </summary>
        [Fact]
        public void CurrentMeasuredData_DecodesEightChannels()
        {
            // 116 bytes: 16 leading bytes and 8 blocks of 12 (actual, minimum, maximum).
            byte[] data = new byte[116];
            // Device time 0x00000E10 = 3600 s, one hour past the device epoch, as the ValueTime
            // assertion shows.
            new byte[] { 0x00, 0x00, 0x0E, 0x10 }.CopyTo(data, 10);
            // Bit 7 of byte 15 is the alarm of channel 8; channel 7 stays clear.
            data[15] = 0x80;
            // Each block gets i + 0.5 in its first 4 bytes, the actual value; Reverse turns
            // BitConverter's little-endian output into the big-endian order the decoder reads.
            for (int i = 0; i < 8; i++) BitConverter.GetBytes(i + 0.5f).Reverse().ToArray().CopyTo(data, 16 + i * 12);

            var decoded = new ULoggerCurrentMeasuredDataDecoded(new ULoggerReadCurrentMeasuredDataResponseData(data, true), DateTime.Now);

            Assert.Equal(Enumerable.Range(0, 8).Select(i => i + 0.5f), decoded.Channels.Select(c => c.Actual.Value));
            Assert.Equal(new DateTime(2000, 1, 1, 1, 0, 0), decoded.Channels[0].ValueTime);
            Assert.True(decoded.GetChannelByNumber(8).IsAlarm);
            Assert.False(decoded.GetChannelByNumber(7).IsAlarm);
        }

        [Fact]
        public void CurrentDevStates_DecodesStateAndCapsMemoryOccupancy()
        {
            // 30 bytes are accepted; 29 throw.
            byte[] data = new byte[30];
            // The serial number is BCD: 00 00 04 21 reads as 421, not 0x421.
            new byte[] { 0x00, 0x00, 0x04, 0x21 }.CopyTo(data, 0);
            // AState 0x1234 at 6 and 7, memory occupancy 0xE4 = 228 at 10, page id 0x012C = 300 at
            // 20 and 21.
            data[6] = 0x12; data[7] = 0x34; data[10] = 0xE4; data[20] = 0x01; data[21] = 0x2C;

            var states = new ULoggerReadCurrentDevStatesResponseData(data);

            Assert.Equal(421, states.SerialNumber);
            Assert.Equal(0x1234, states.AState);
            // The 228 read at byte 10 comes out capped to 100.
            Assert.Equal(100, states.MemOccP);
            Assert.Equal(300, states.PageId);
            Assert.Throws<ArgumentOutOfRangeException>(() => new ULoggerReadCurrentDevStatesResponseData(new byte[29]));
        }

        /// <summary>
        /// The 8-byte clock (flags, BCD seconds, minutes, hours, day, -, month, year) and the device
        /// info of the configuration make the record info of the record file.
        /// </summary>
        [Fact]
        public void ReadRtcAndMsx_BuildEntriesFromConfiguration()
        {
            // Flags 0x01 set LowVoltageDetect; then BCD 59 s, 47 min, 13 h, day 25, a 0 at byte 5,
            // month 12, year 24; 7 bytes throw.
            var rtc = new ULoggerReadFromRtcResponseData(new byte[] { 0x01, 0x59, 0x47, 0x13, 0x25, 0, 0x12, 0x24 });
            Assert.True(rtc.LowVoltageDetect);
            Assert.Equal(new DateTime(2024, 12, 25, 13, 47, 59), rtc.DtDevice);
            Assert.Throws<ArgumentOutOfRangeException>(() => new ULoggerReadFromRtcResponseData(new byte[7]));

            // The configuration gets the clock, which supplies the DtCommService written into the
            // record info.
            var conf = new ULoggerReadConfResponseData(4, new byte[66048]) { ReadFromRtcResponseData = rtc };
            byte[] deviceInfo = new byte[512];
            // 0x39, 0x30 is 12345 as a little-endian Int16, equal to the serial number passed
            // below.
            deviceInfo[0] = 0x39; deviceInfo[1] = 0x30;
            // DevInfoBlock.Data is asserted to be this same array instance.
            conf.JoinDeviceInfoData(deviceInfo);

            // The file name is built as folder/serial_yyyyMMdd_HHmmss.msx from the folder, serial
            // number and time passed here.
            var msx = MsxULoggerHelper.DataMemoryToMsxEntries(new ULoggerReadDataMemoryResponseData(new byte[] { 7 }, conf), "/records", 12345, new DateTime(2024, 1, 2, 3, 4, 5), ProgramID.CommService, "n");

            Assert.Equal("/records/12345_20240102_030405.msx", msx.FileName);
            Assert.Same(deviceInfo, msx.DevInfoBlock.Data);
            Assert.Equal(12345, BitConverter.ToInt16(msx.RecInfoBlock.Data, 0));
            // Record info bytes 2 to 9 hold the clock's DtCommService as DateTime.ToBinary.
            Assert.Equal(rtc.DtCommService, DateTime.FromBinary(BitConverter.ToInt64(msx.RecInfoBlock.Data, 2)));
        }

        [Fact]
        public void Verify_RefusesPinOver9999AndPageCountOutside1To16()
        {
            // Pin 9999 passes and 10000 throws; NumPages 16 passes and 0 throws.
            new ULoggerDeactAlarmsRequestData { Pin = 9999 }.Verify();
            Assert.Throws<ArgumentOutOfRangeException>(() => new ULoggerDeactAlarmsRequestData { Pin = 10000 }.Verify());

            new ULoggerServiceReadRequestData { NumPages = 16 }.Verify();
            Assert.Throws<ArgumentOutOfRangeException>(() => new ULoggerServiceReadRequestData { NumPages = 0 }.Verify());
        }
    }

    public class MultiloggerDataTests
    {
        [Fact]
        public void Ping_DecodesSerialNumberAndSetupAct()
        {
            // SetupAct 8 reads as GasFreely.
            var ping = new MultiloggerPingResponseData(Frames.Ping(setupAct: 8));
            Assert.Equal(12345678, ping.SerialNumber);
            Assert.Equal(SetupActEnum.GasFreely, ping.WhatSetupActSays);
            // A 57-byte frame throws, though ULogger took 60.
            Assert.Throws<ArgumentOutOfRangeException>(() => new MultiloggerPingResponseData(Frames.Ping(57)));
        }

        /// <summary>
        /// 213 bytes: device time (seconds since 2000, big-endian) at 6, alarm bits at 10 and 12,
        /// then 16 channel blocks of actual, minimum and maximum, 4-byte floats each.
        /// </summary>
        [Fact]
        public void CurrentMeasuredData_DecodesChannelsTimeAndAlarms()
        {
            // 213 bytes are accepted and 212 throw; channel blocks of 12 bytes start at byte 14.
            byte[] data = new byte[213];
            // Big-endian seconds at 6: 3600 s is one hour past the device epoch.
            new byte[] { 0x00, 0x00, 0x0E, 0x10 }.CopyTo(data, 6);
            // Bit 1 of byte 10 is the alarm of channel 2.
            data[10] = 0x02;
            byte[] value = BitConverter.GetBytes(21.5f).Reverse().ToArray();
            // Offset 14 + 12 + 8 = 34: channel 2's block starts at 26 and its maximum lies 8 bytes
            // in.
            value.CopyTo(data, 14 + 12 + 8);

            var decoded = new MultiloggerCurrentMeassuredDataDecoded(data, DateTime.Now);

            Assert.Equal(new DateTime(2000, 1, 1, 1, 0, 0), decoded.DeviceTime);
            var channel2 = decoded.GetChannelByNumber(2);
            Assert.Equal(21.5f, channel2.Max.Value);
            // Channel values carry the device time as their ValueTime.
            Assert.Equal(decoded.DeviceTime, channel2.ValueTime);
            Assert.True(channel2.IsAlarm);
            Assert.False(decoded.GetChannelByNumber(1).IsAlarm);
            // There are 16 channels, so number 17 gives null.
            Assert.Null(decoded.GetChannelByNumber(17));
            Assert.Throws<ArgumentOutOfRangeException>(() => new MultiloggerCurrentMeassuredDataDecoded(new byte[212], DateTime.Now));
        }

        [Fact]
        public void Verify_RefusesPinOver9999()
        {
            new MultiloggerDeactAlarmsRequestData { Pin = 9999 }.Verify();
            Assert.Throws<ArgumentOutOfRangeException>(() => new MultiloggerDeactAlarmsRequestData { Pin = 10000 }.Verify());
        }
    }

    public class SgxSensorDataTests
    {
        [Fact]
        public void Ping_DecodesFrameOf18Bytes()
        {
            // The ping frame cut to 18 bytes keeps Scom, Kind and the BCD serial at 2 to 5; the
            // rest is rewritten below.
            byte[] data = Frames.Ping().Take(18).ToArray();
            for (int i = 0; i < 8; i++) data[6 + i] = (byte)(0xC1 + i);
            // FW 0x12, 0x09 at 14 and 15, NConf 3 at 16, BattP 77 at 17; 17 bytes throw.
            data[14] = 0x12; data[15] = 0x09; data[16] = 3; data[17] = 77;

            var ping = new SgxSensorPingResponseData(data);

            Assert.Equal(12345678, ping.SerialNumber);
            Assert.Equal(Enumerable.Range(0xC1, 8).Select(i => (byte)i), ping.NB);
            Assert.Equal(new byte[] { 0x12, 0x09 }, ping.FW);
            Assert.Equal(3, ping.NConf);
            Assert.Equal(77, ping.BattP);
            Assert.Throws<ArgumentOutOfRangeException>(() => new SgxSensorPingResponseData(new byte[17]));
        }
    }

    public class CommeterDataTests
    {
        /// <summary>
        /// The Commeter clock: one digit a byte, units first (seconds, tens of seconds, ...).
        /// </summary>
        [Fact]
        public void ReadRtc_DecodesDigitsOrReportsInvalidDate()
        {
            // Digit pairs, units first: 9, 5 give 59 s; 7, 4 give 47 min; 3, 1 give 13 h; then a
            // 0; 5, 2 give day 25; 2, 1 give month 12; 4, 2 give year 24.
            byte[] data = { 9, 5, 7, 4, 3, 1, 0, 5, 2, 2, 1, 4, 2 };
            var rtc = new CommeterReadRTCResponseData(data);
            Assert.True(rtc.ValidDtDevice);
            Assert.Equal(new DateTime(2024, 12, 25, 13, 47, 59), rtc.DtDevice);

            // The month's tens digit becomes 2, giving month 22, so the date is invalid and an
            // error message is set.
            data[10] = 2;
            var invalid = new CommeterReadRTCResponseData(data);
            Assert.False(invalid.ValidDtDevice);
            Assert.NotNull(invalid.ErrMsgForInvalidDtDevice);
        }

        [Fact]
        public void Verify_RefusesConfigurationOf255BytesAndRtcFlagWithoutData()
        {
            // ConfData of 256 bytes passes; 255 throws ArgumentOutOfRangeException, and
            // WriteToRTCRequested with no RTC data throws ArgumentException.
            new CommeterWriteConfRequestData { ConfData = new byte[256] }.Verify();
            Assert.Throws<ArgumentOutOfRangeException>(() => new CommeterWriteConfRequestData { ConfData = new byte[255] }.Verify());
            Assert.Throws<ArgumentException>(() => new CommeterWriteConfRequestData { ConfData = new byte[256], WriteToRTCRequested = true }.Verify());
        }

        [Fact]
        public void Msx_BuildsEntriesFromDataMemory()
        {
            // ConfData is already allocated, so its first byte can be set directly; FwVer 12 ends
            // up in record info bytes 0 and 1.
            var conf = new CommeterReadConfResponseData { FwVer = 12, RTCResponseData = new CommeterReadRTCResponseData(new byte[] { 9, 5, 7, 4, 3, 1, 0, 5, 2, 2, 1, 4, 2 }) };
            conf.ConfData[0] = 0x55;
            var memory = new CommeterReadDataMemoryResponseData { Data = new byte[] { 1, 2, 3 }, ReadConfData = conf };

            var msx = MsxCommeterHelper.DataMemoryToMsxEntries(memory, "/tmp", 4711, new DateTime(2024, 1, 2), ProgramID.CommService, "note");

            // The data block keeps the memory array itself.
            Assert.Same(memory.Data, msx.DevDataBlock.Data);
            Assert.Equal(0x55, msx.DevConfBlock.Data[0]);
            // Record info is 288 bytes: FwVer as Int16 at 0, DtCommService as ToBinary at 2 and
            // the note's UTF-8 bytes from 12.
            Assert.Equal(288, msx.RecInfoBlock.Data.Length);
            Assert.Equal(12, BitConverter.ToInt16(msx.RecInfoBlock.Data, 0));
            Assert.Equal(conf.RTCResponseData.DtCommService, DateTime.FromBinary(BitConverter.ToInt64(msx.RecInfoBlock.Data, 2)));
            Assert.Equal("note", Encoding.UTF8.GetString(msx.RecInfoBlock.Data, 12, 4));
        }
    }

    public class RSLoggerDataTests
    {
        /// <summary>
        /// The RSLogger and Multilogger clock: BCD, bit 7 of the seconds the low-voltage flag.
        /// </summary>
        [Fact]
        public void ReadRtc_DecodesBcdAndLowVoltageFlag()
        {
            // 16 bytes are accepted; 15 throw.
            byte[] data = new byte[16];
            // 0x80 | 0x59: bit 7 flags low voltage and the rest is 59 s; then BCD minutes, hours
            // and day at 3 to 5, month at 7, year at 8 and minute alarm 0x30 at 9.
            data[2] = 0x80 | 0x59; data[3] = 0x47; data[4] = 0x13; data[5] = 0x25; data[7] = 0x12; data[8] = 0x24; data[9] = 0x30;

            var rtc = new RSLoggerReadRTCResponseData(data);

            Assert.True(rtc.ValidDtDevice);
            Assert.True(rtc.LowVoltageDetect);
            Assert.Equal(new DateTime(2024, 12, 25, 13, 47, 59), rtc.DtDevice);
            Assert.Equal(0x30, rtc.MinuteAlarm);
            Assert.Throws<ArgumentOutOfRangeException>(() => new RSLoggerReadRTCResponseData(new byte[15]));
        }

        [Fact]
        public void Msx_BuildsEntriesWithDeviceInfoFromClock()
        {
            // With no seconds the clock gives DtDevice at 13:47:00; byte 11, 0x05, is traced into
            // DevInfoBlock.
            byte[] clock = new byte[16];
            clock[3] = 0x47; clock[4] = 0x13; clock[5] = 0x25; clock[7] = 0x12; clock[8] = 0x24; clock[11] = 0x05;
            var conf = new RSLoggerReadConfResponseData { FwVer = 3, RTCResponseData = new RSLoggerReadRTCResponseData(clock) };
            var memory = new RSLoggerReadDataMemoryResponseData { Data = new byte[] { 9 }, ReadConfData = conf };

            // The file name is passed through exactly as given.
            var msx = MsxRSLoggerHelper.DataMemoryToMsxEntries(memory, "record.msx", ProgramID.CommService, "");

            Assert.Equal("record.msx", msx.FileName);
            Assert.Equal(512, msx.DevConfBlock.Data.Length);
            // DevInfoBlock opens with DtDevice as DateTime.ToBinary in bytes 0 to 7, and clock
            // byte 11 reappears at offset 0x12.
            Assert.Equal(conf.RTCResponseData.DtDevice, DateTime.FromBinary(BitConverter.ToInt64(msx.DevInfoBlock.Data, 0)));
            Assert.Equal(0x05, msx.DevInfoBlock.Data[0x12]);
            // FwVer 3 is the Int16 at record info byte 0.
            Assert.Equal(3, BitConverter.ToInt16(msx.RecInfoBlock.Data, 0));
        }

        [Fact]
        public void Verify_RefusesConfigurationOf511Bytes()
        {
            // ConfData of 512 bytes passes; 511 throws.
            new RSLoggerWriteConfRequestData { ConfData = new byte[512] }.Verify();
            Assert.Throws<ArgumentOutOfRangeException>(() => new RSLoggerWriteConfRequestData { ConfData = new byte[511] }.Verify());
        }
    }
}
