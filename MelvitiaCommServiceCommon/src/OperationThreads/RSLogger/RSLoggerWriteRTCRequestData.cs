using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    /// <summary>
    /// Provides data for initiating WRITE AS RTC.
    /// </summary>
    [DataContract]
    public class RSLoggerWriteRTCRequestData : RSLoggerRequestData
    {
        /// <summary>
        /// What to write flag.
        /// </summary>
        [DataMember]
        public RSLoggerWriteRTCWhatToWriteEnum WhatToWrite { get; set; }

        /// <summary>
        /// Indicates device time - date time.
        /// </summary>
        [DataMember]
        public DateTime DtDevice { get; set; }

        /// <summary>
        /// Indicates communication service time - date time.
        /// </summary>
        [DataMember]
        public DateTime DtCommService { get; set; }

        /// <summary>
        /// Sets start delay day of month.
        /// </summary>
        [DataMember]
        public byte StartDelayDayOfMonth { get; set; }

        /// <summary>
        /// Sets start delay hours.
        /// </summary>
        [DataMember]
        public byte StartDelayHour { get; set; }

        /// <summary>
        /// Sets start delay minutes.
        /// </summary>
        [DataMember]
        public byte StartDelayMinute { get; set; }

        /// <summary>
        /// Verifies this requests content - is completed correctly according to the FCD.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"/>
        /// <exception cref="System.ArgumentOutOfRangeException"/>
        /// <exception cref="System.ArgumentException"/>
        public override void Verify()
        {
            // Only the start delay fields are range checked; WhatToWrite and both clock values
            // pass unchecked.
            base.Verify();

            // Day 0 through 31 is allowed, so 0 is accepted too.
            if (StartDelayDayOfMonth > 31) throw new ArgumentOutOfRangeException("StartDelayDayOfMonth");
            if (StartDelayHour > 23) throw new ArgumentOutOfRangeException("StartDelayHour");
            if (StartDelayMinute > 59) throw new ArgumentOutOfRangeException("StartDelayMinute");
        }

        /// <summary>
        /// Returns a System.String that represents the current object.
        /// </summary>
        /// <returns>A string value representing the object.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString())
                .AppendLine("class RSLoggerWriteRTCRequestData:")
                .Append("WhatToWrite = ").AppendLine(WhatToWrite.ToString())
                .Append("DtDevice = ").AppendLine(DtDevice.ToString())
                .Append("DtCommService = ").AppendLine(DtCommService.ToString())
                .AppendLine(string.Format("StartDelayDayOfMonth = 0x{0:x2}", StartDelayDayOfMonth))
                .AppendLine(string.Format("StartDelayHour = 0x{0:x2}", StartDelayHour))
                .AppendLine(string.Format("StartDelayMinute = 0x{0:x2}", StartDelayMinute))
                .AppendLine();

            return sb.ToString();
        }
    }
}
