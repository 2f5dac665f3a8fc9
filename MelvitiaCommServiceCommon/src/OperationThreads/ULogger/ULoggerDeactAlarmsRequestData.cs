/*
 * Requests alarm deactivation with a switch value and a numeric PIN.
 */
using System;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    [DataContract]
    public class ULoggerDeactAlarmsRequestData : ULoggerRequestData
    {
        #region DataMembers

        [DataMember]
        public ULoggerDeactAlarmSwitchEnum Switch { get; set; }

        [DataMember]
        public System.UInt16 Pin { get; set; }

        #endregion

        #region Virtuals

        public override void Verify()
        {
            base.Verify();

            // UInt16 allows values up to 65535, but only 0 to 9999 pass, i.e. at most four decimal
            // digits.
            if (Pin > 9999)
            {
                throw new ArgumentOutOfRangeException("Pin");
            }
        }

        #endregion

    }
}
