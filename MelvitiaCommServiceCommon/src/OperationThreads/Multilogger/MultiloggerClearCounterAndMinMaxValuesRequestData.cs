/*
 * Describes a Multilogger request that clears counters or min/max values, selected by Switch, with
 * a per-channel bit mask that applies to the min/max case.
 */
namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    using System;
    using System.Collections;
    using System.Runtime.Serialization;

    [DataContract]
    public class MultiloggerClearCounterAndMinMaxValuesRequestData : MultiloggerRequestData
    {
        [DataMember]
        public MultiloggerClearCounterAndMinMaxSwitchEnum Switch { get; set; }

        [DataMember]
		public BitArray ClearMinMaxChannelsMask { get; set; }

        public override void Verify()
        {
            base.Verify();
            // The mask is checked only when Switch is ClearMinMaxValues. For any other Switch
            // value it may be null or of any length, and it must otherwise be non-null with
            // exactly MULTILOGGER_MAX_CHANNELS bits.
            if (Switch == MultiloggerClearCounterAndMinMaxSwitchEnum.ClearMinMaxValues)
            {
                if (ClearMinMaxChannelsMask == null) throw new ArgumentNullException("ClearMinMaxChannelsMask");
                if (ClearMinMaxChannelsMask.Length != MultiloggerCurrentMeassuredDataDecoded.MULTILOGGER_MAX_CHANNELS) throw new ArgumentOutOfRangeException("ClearMinMaxChannelsMask.Length");
            }
        }
    }
}
