/*
 * Describes a Multilogger alarm deactivation request that carries a Switch value and a numeric
 * Pin.
 */
namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class MultiloggerDeactAlarmsRequestData : MultiloggerRequestData
    {
        [DataMember]
        public MultiloggerDeactAlarmSwitchEnum Switch { get; set; }

        [DataMember]
        public UInt16 Pin { get; set; }

        public override void Verify()
        {
            base.Verify();
            // Pin is unsigned, so this check limits it to 0–9999, which is at most four decimal
            // digits.
            if (Pin > 9999) throw new ArgumentOutOfRangeException("Pin");
        }
    }
}
