/*
 * Turns a current-measurement reply from a multilogger into per-channel values. The response type
 * only wraps the raw bytes. The decoded type builds 16 channels up front and then splits a
 * 213-byte frame in ComputeValues: a 14-byte header, 192 bytes of channel data, and a trailer. In
 * the channel data, each channel gets 12 bytes, which hold actual, minimum and maximum readings.
 * The alarm words in the header set each channel's two alarm flags by bit position.
 */
using System;
using System.Runtime.Serialization;
using System.Linq;
using Melvitia.Utils.ConvertUtils;
using Melvitia.Types;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    public class MultiloggerReadCurrentMeasuredDataResponseData : MultiloggerResponseData, IReadCurrentMeasuredResponseData
    {
        #region DataMembers
        [DataMember]
        public byte[] data { get; private set; }
        #endregion

        #region CTOR
        /// <summary>
        /// Only null is rejected; the length is not checked here, so decoding errors surface later
        /// in ComputeValues.
        /// </summary>
        public MultiloggerReadCurrentMeasuredDataResponseData(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }

            this.data = data;
        }
        #endregion
    }
    
    //typy pro dekodované hodnoty aktuálních naměřených dat pro multilogger;

    public class MultiloggerCurrentMeassuredDataDecoded : DeviceCurrentMeasuredDataDecoded
    {

        /// <summary>
        /// Also fixes the channel slice at 12 * 16 = 192 bytes, which SetChannelValues checks.
        /// </summary>
        public const byte MULTILOGGER_MAX_CHANNELS = 16;

        /// <summary>
        /// 1 up
        /// </summary>
        public Byte BateryVoltage { get; set; }

        /// <summary>
        /// 2 up
        /// </summary>
        public byte ConfNumber { get; set; }

        /// <summary>
        /// 3+4 uw
        /// </summary>
        public ushort DeviceState { get; set; }

        /// <summary>
        /// 5 up
        /// </summary>
        public byte MemoryState { get; set; }

        /// <summary>
        /// 6 up
        /// </summary>
        public byte TimeZone { get; set; }

        /// <summary>
        /// 7+10 bytes
        /// </summary>
        public DateTime DeviceTime { get; private set; }

        /// <summary>
        /// 11+12 uw
        /// </summary>
        public ushort Alarm1 { get; set; }

        /// <summary>
        /// 13+14 uw
        /// </summary>
        public ushort Alarm2 { get; set; }

        /// <summary>
        /// 207+210 bytes
        /// </summary>
        public FloatAndStateCommon ValueTS { get; set; }

        /// <summary>
        /// 211 up
        /// </summary>
        public byte Aux0 { get; set; }

        /// <summary>
        /// 212 up
        /// </summary>
        public byte Aux1 { get; set; }

        /// <summary>
        /// 213 up
        /// </summary>
        public byte SetupAct { get; set; }
        
        /// <summary>
        /// Fills the inherited Channels collection with channels numbered 1 to 16; SetChannelValues
        /// finds them by number and skips any number it cannot find.
        /// </summary>
        public MultiloggerCurrentMeassuredDataDecoded()
        {
            for (int id = 1; id <= MULTILOGGER_MAX_CHANNELS; id++)
            {
                Channels.Add(new MultiloggerChannelCurrentMeassuredDataDecoded(id));
            }
        }

        public MultiloggerCurrentMeassuredDataDecoded(byte[] data, DateTime valuePCTime)
            : this()
        {
            ComputeValues(data, valuePCTime);
        }

        public void ComputeValues(byte[] data, DateTime valuePCTime)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (data.Length != 213)
            {
                throw new ArgumentOutOfRangeException("data", "Argument data must be 0xd4 length.");
            }

            //common values
            BateryVoltage = data[0];
            ConfNumber = data[1];
            // BitConverter uses the platform byte order, which is little-endian on usual hardware;
            // e.g. bytes 0x01, 0x80 give 0x8001.
            DeviceState = BitConverter.ToUInt16(data, 2);
            MemoryState = data[4];

            TimeZone = data[5];
            // Bytes 6 to 9 become DeviceTime, which is then passed as the value time to every
            // channel.
            SetTime(data.Skip(6).Take(4).ToArray());

            // These must be set before SetChannelValues, whose per-channel bit tests read the
            // Alarm1 and Alarm2 properties.
            Alarm1 = BitConverter.ToUInt16(data, 10);
            Alarm2 = BitConverter.ToUInt16(data, 12);

            // Bytes 14 to 205 hold the channel data; channel n takes bytes 14 + 12(n-1) onward,
            // e.g. channel 2 takes frame bytes 26 to 37.
            SetChannelValues(data.Skip(14).Take(192).ToArray(), DeviceTime, Alarm1, Alarm2, valuePCTime);
            
            // Reads the value at frame offset 206, just after the channel data, leaving bytes 210
            // to 212 for the trailer.
            ValueTS = new FloatAndStateCommon(data, 206);

            Aux0 = data[210];
            Aux1 = data[211];
            SetupAct = data[212];
        }
        


        public void SetTime(byte[] timeInArray)
        {
            if (timeInArray == null)
            {
                throw new ArgumentNullException("timeInArray");
            }

            if (timeInArray.Length != 4)
            {
                throw new ArgumentOutOfRangeException("timeInArray", "timeInArray must be 4 byte length.");
            }

            // This is the only place DeviceTime is set, because its setter is private.
            DeviceTime = DateTimeUtils.BytesToDateTime(timeInArray, 0);
        }

        public void SetChannelValues(byte[] valuesInArray, DateTime aValueDateTime, ushort alarm1, ushort alarm2, DateTime valuePCTime)
        {
            if (valuesInArray == null)
            {
                throw new ArgumentNullException("valuesInArray");
            }

            if (valuesInArray.Length != 12 * MULTILOGGER_MAX_CHANNELS)
            {
                throw new ArgumentOutOfRangeException("valuesInArray", "Argument valuesInArray must have 12*16 byte. 16 channels for 3 FloatAndState values.");
            }

            for (int id = 1; id <= MULTILOGGER_MAX_CHANNELS; id++)
            {
                // Channel id uses bit id-1; e.g. channel 3 tests mask 4, so an Alarm1 of 0x0005
                // flags channels 1 and 3.
                bool aAlarm1 = (Alarm1 & (1 << (id - 1))) != 0;
                bool aAlarm2 = (Alarm2 & (1 << (id - 1))) != 0;

                ChannelCurrentMeasuredDataDecoded channel = GetChannelByNumber(id);

                // A channel that is missing or of another type is skipped silently rather than
                // failing.
                if (channel != null && channel is MultiloggerChannelCurrentMeassuredDataDecoded)
                {
                    (channel as MultiloggerChannelCurrentMeassuredDataDecoded).SetValues(valuesInArray.Skip(12 * ((id - 1))).Take(12).ToArray(), aValueDateTime, valuePCTime, aAlarm1, aAlarm2);
                }
            }
        }
    }

    public class MultiloggerChannelCurrentMeassuredDataDecoded : ChannelCurrentMeasuredDataDecoded
    {
        public bool Alarm1 { get; set; }
        public bool Alarm2 { get; set; }

        /// <summary>
        /// Derived from the two flags; the setter ignores any value assigned.
        /// </summary>
        public override bool IsAlarm { get { return Alarm1 || Alarm2; } set { } }

        public MultiloggerChannelCurrentMeassuredDataDecoded(int aNumber)
            : base(aNumber) 
        {
        }

        public MultiloggerChannelCurrentMeassuredDataDecoded(int aNumber, byte[] channelInArray, DateTime aValueDateTime, DateTime valuePCTime, bool aAlarm1, bool aAlarm2) : base(aNumber)
        {
            SetValues(channelInArray, aValueDateTime, valuePCTime, aAlarm1, aAlarm2);
        }

        public void SetValues(byte[] channelInArray, DateTime aValueDateTime, DateTime valuePCTime, bool aAlarm1, bool aAlarm2)
        {
            if (channelInArray == null)
            {
                throw new ArgumentNullException("channelInArray");
            }

            if (channelInArray.Length != 12)
            {
                throw new ArgumentOutOfRangeException("channelInArray", "Argument channelInArray must be 12 length.");
            }

            ValueTime = aValueDateTime;
            ValuePCTime = valuePCTime;
            // Each value is 4 bytes, at offsets 0, 4 and 8 of the 12-byte block.
            Actual = new FloatAndStateCommon(channelInArray, 0);
            Min = new FloatAndStateCommon(channelInArray, 4);
            Max = new FloatAndStateCommon(channelInArray, 8);

            Alarm1 = aAlarm1;
            Alarm2 = aAlarm2;
        }
    }
}
