/*
 * Builds the decoded current-measurement model for an RSLogger. The container fills its Channels
 * collection with ten channel objects numbered 1 to 10, and each channel starts with no alarm.
 */
using System;
using Melvitia.Types;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    public class RSLoggerCurrentMeasuredDataDecoded : DeviceCurrentMeasuredDataDecoded
    {
        public const byte RSLOGGER_MAX_CHANNELS = 10;

        public RSLoggerCurrentMeasuredDataDecoded()
        {
            // The loop starts at 1 and is inclusive, so channel numbers run 1–10 rather than 0–9.
            for (int ch = 1; ch <= RSLOGGER_MAX_CHANNELS; ch++)
            {
                Channels.Add(new RSLoggerChannelCurrentMeasuredDataDecoded(ch));
            }
        }

    }

    public class RSLoggerChannelCurrentMeasuredDataDecoded : ChannelCurrentMeasuredDataDecoded
    {
        /// <summary>
        /// A plain auto-property that overrides the base. Both constructors set it to false, so an
        /// alarm shows only after something sets it later.
        /// </summary>
        public override bool IsAlarm { get; set; }

        public RSLoggerChannelCurrentMeasuredDataDecoded(int aNumber)
            : base(aNumber)
        {
            IsAlarm = false;
        }

        public RSLoggerChannelCurrentMeasuredDataDecoded(int aNumber, DateTime aValueDateTime,
            FloatAndStateCommon aActualValue, FloatAndStateCommon aMin,
            FloatAndStateCommon aMax)
            : base(aNumber, aValueDateTime, aActualValue, aMin, aMax)
        {
            IsAlarm = false;
        }
    }
}
