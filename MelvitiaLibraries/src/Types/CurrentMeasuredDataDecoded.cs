using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvitia.Types
{
    /// <summary>
    /// The decoded current values of one channel.
    /// </summary>
    public abstract class ChannelCurrentMeasuredDataDecoded
    {
        protected ChannelCurrentMeasuredDataDecoded(int number)
        {
            Number = number;
        }

        protected ChannelCurrentMeasuredDataDecoded(int number, DateTime valueTime, FloatAndState actual, FloatAndState min, FloatAndState max)
            : this(number)
        {
            ValueTime = valueTime;
            Actual = actual;
            Min = min;
            Max = max;
        }

        /// <summary>
        /// 1-based channel number.
        /// </summary>
        public int Number { get; private set; }

        /// <summary>
        /// Device time of the values.
        /// </summary>
        public DateTime ValueTime { get; protected set; }

        /// <summary>
        /// PC time of the read.
        /// </summary>
        public DateTime ValuePCTime { get; protected set; }

        public FloatAndState Actual { get; protected set; }
        public FloatAndState Min { get; protected set; }
        public FloatAndState Max { get; protected set; }

        public virtual bool IsAlarm { get; set; }
    }

    /// <summary>
    /// The decoded current values of a device, a channel each.
    /// </summary>
    public abstract class DeviceCurrentMeasuredDataDecoded
    {
        protected DeviceCurrentMeasuredDataDecoded()
        {
            Channels = new List<ChannelCurrentMeasuredDataDecoded>();
        }

        public List<ChannelCurrentMeasuredDataDecoded> Channels { get; private set; }

        /// <summary>
        /// The channel of that number, or null.
        /// </summary>
        public ChannelCurrentMeasuredDataDecoded GetChannelByNumber(int number)
        {
            return Channels.FirstOrDefault(c => c.Number == number);
        }
    }
}
