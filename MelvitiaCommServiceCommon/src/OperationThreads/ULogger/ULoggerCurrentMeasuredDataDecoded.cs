/*
 * Turns a raw ULogger current-measured-data response into decoded values for each channel. The
 * parameterless constructor creates channel objects numbered 1 to 8. The second constructor runs
 * it first and then calls ComputeValues. ComputeValues maps channel number i to index i-1 in the
 * response's value, min and max indexers, and to bit i-1 of the Alarm1 and Alarm2 bytes. It then
 * hands the raw 4-byte slices to each channel's SetValues, which decodes them into
 * FloatAndStateCommon values and the device time. A channel's IsAlarm is derived from its two
 * alarm flags only.
 */
using System;
using Melvitia.Utils.ConvertUtils;
using Melvitia.Types;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci naměřených dat ULogger
    /// </summary>

    #region class ULoggerCurrentMeasuredDataDecoded

    public class ULoggerCurrentMeasuredDataDecoded : DeviceCurrentMeasuredDataDecoded
    {
        #region constants

        /// <summary>
        /// Also bounds the index range 0..7 that the response indexers accept, because channel i is
        /// read at index i-1.
        /// </summary>
        public const byte ULOGGER_MAX_CHANNELS = 8;

        #endregion

        #region Constructors

        /// <summary>
        /// Channels are numbered from 1, not 0, to match GetChannelByNumber in ComputeValues.
        /// </summary>
        public ULoggerCurrentMeasuredDataDecoded()
            : base()
        {
            for (int i = 1; i <= ULOGGER_MAX_CHANNELS; i++)
            {
                this.Channels.Add(new ULoggerChannelCurrentMeasuredDataDecoded(i));
            }
        }

        /// <summary>
        /// The call to this() must come first, so that the channels exist before ComputeValues
        /// looks them up.
        /// </summary>
        public ULoggerCurrentMeasuredDataDecoded(ULoggerReadCurrentMeasuredDataResponseData uloggerCurrentMeasuredData, DateTime valuePCTime)
            : this()
        {
            this.ComputeValues(uloggerCurrentMeasuredData, valuePCTime);
        }

        #endregion

   

        #region methods

        /// <summary>
        /// Metoda provede následující
        ///  - ze surových dat v uloggerCurrentMeasuredData spočítá hodnoty a doplní je v this objektu
        /// </summary>
        public void ComputeValues(ULoggerReadCurrentMeasuredDataResponseData uloggerCurrentMeasuredData, DateTime valuePCTime)
        {
            // A null response is rejected before any channel changes, so a failed call leaves the
            // earlier values in place.
            if (null == uloggerCurrentMeasuredData)
            {
                throw new ArgumentNullException("uloggerCurrentMeasuredData");
            }
           
           
            for (int i = 1; i <= ULOGGER_MAX_CHANNELS; i++)
            {
                // The response indexers are zero-based, while channel numbers start at 1.
                int j = i - 1;
                // Each alarm byte holds one bit per channel. For example, Alarm1 = 0x05 sets the
                // flag on channels 1 and 3.
                bool channelAlarm1 = ((uloggerCurrentMeasuredData.Alarm1 & (1 << (i - 1))) != 0);
                bool channelAlarm2 = ((uloggerCurrentMeasuredData.Alarm2 & (1 << (i - 1))) != 0);
                var channel = this.GetChannelByNumber(i);

                // A channel that is missing or of another type is skipped without an error, and it
                // keeps its old values.
                if (null != channel && channel is ULoggerChannelCurrentMeasuredDataDecoded)
                {
                    (channel as ULoggerChannelCurrentMeasuredDataDecoded).SetValues(uloggerCurrentMeasuredData.Values[j], valuePCTime, uloggerCurrentMeasuredData.ATime, uloggerCurrentMeasuredData.MinValues[j], uloggerCurrentMeasuredData.MaxValues[j], channelAlarm1, channelAlarm2);
                }
            }   
        }

        #endregion
    }

    #endregion

    #region class ULoggerChannelCurrentMeasuredDataDecoded

    /// <summary>
    /// slouží k popisu/komunikaci dekódovaných dat naměřených pro jeden kanál ULogger
    /// </summary>
    public class ULoggerChannelCurrentMeasuredDataDecoded : ChannelCurrentMeasuredDataDecoded
    {
        public bool Alarm1 { get; set; }
        public bool Alarm2 { get; set; }
        /// <summary>
        /// True when either alarm flag is set.
        /// </summary>
        public override bool IsAlarm
        {
            get
            {
                return (this.Alarm1 || this.Alarm2);
            }
            // The setter ignores the value, so IsAlarm can only change through Alarm1 and Alarm2.
            set
            {
                //nic nedělám
            }
        }

        #region Constructors

        /// <summary>
        /// Creates an empty channel. The values come later through SetValues.
        /// </summary>
        public ULoggerChannelCurrentMeasuredDataDecoded(int aNumber)
            : base(aNumber)
        {
            //nic nedělám 
        }

        public ULoggerChannelCurrentMeasuredDataDecoded(int aNumber, DateTime aValueDateTime, FloatAndStateCommon aActualValue, FloatAndStateCommon aMin, FloatAndStateCommon aMax)
            : base(aNumber, aValueDateTime, aActualValue, aMin, aMax)
        {
            // nic nedělám
        }

        #endregion

        #region methods

        /// <summary>
        /// Called once per channel by ComputeValues. Each array is decoded from offset 0.
        /// </summary>
        internal void SetValues(byte[] valueData, DateTime valuePCTime, byte[] valueTime, byte[] minValueData, byte[] maxValueData, bool channelAlarm1, bool channelAlarm2)
        {
            this.Alarm1 = channelAlarm1;
            this.Alarm2 = channelAlarm2;
            this.ValuePCTime = valuePCTime;
            // Every channel receives the same ATime bytes, so all channels share one device
            // timestamp.
            this.ValueTime = Melvitia.Utils.ConvertUtils.DateTimeUtils.BytesToDateTime(valueTime, 0);
            // Each of the three 4-byte slices is decoded into a value with its state flags.
            this.Actual = new FloatAndStateCommon(valueData, 0);
            this.Min = new FloatAndStateCommon(minValueData, 0);
            this.Max = new FloatAndStateCommon(maxValueData, 0);
        }

        #endregion
    }

    #endregion 

}
