/*
 * Carries a ULogger request that says what to clear, with a per-channel mask that Verify checks
 * only when min/max values are being cleared.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    [DataContract]
    public class ULoggerClearCounterAndMinMaxValuesRequestData : ULoggerRequestData
    {
        [DataMember]
        public ULoggerClearCounterAndMinMaxSwitchEnum Switch { get; set; }

        [DataMember]
        public BitArray ClearMinMaxChannelsMask { get; set; }

        /// <summary>
        /// The mask is only required, and must hold 8 bits, when the switch is ClearMinMaxValues.
        /// </summary>
        public override void Verify()
        {
            // Inherited checks run first, so their exceptions come before any mask check.
            base.Verify();

            // For any other switch value the mask is never inspected, so null or any length
            // passes.
            if (Switch == ULoggerClearCounterAndMinMaxSwitchEnum.ClearMinMaxValues)
            {
                if (ClearMinMaxChannelsMask == null)
                {
                    throw new ArgumentNullException("ClearMinMaxChannelsMask");
                }

                // The mask needs one bit per channel, matching the channel count used to decode
                // current measured data.
                if (ClearMinMaxChannelsMask.Length != ULoggerCurrentMeasuredDataDecoded.ULOGGER_MAX_CHANNELS)
                {
                    throw new ArgumentOutOfRangeException("ClearMinMaxChannelsMask.Length");
                }
            }
        }
    }
}
