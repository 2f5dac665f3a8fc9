using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Melvitia.StringUtils;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    /// <summary>
    /// RSLogger specific request data wrapper 
    /// </summary>
    [DataContract]
    public class RSLoggerSetBaterryExchangeRequestData : RSLoggerRequestData
    {
        /// <summary>
        /// Write to RTC together with SET_BATERRY_EXCHANGE request requested (true)
        /// </summary>
        [DataMember]
        public bool WriteToRTCRequested { get; set; }

        /// <summary>
        /// Device RTC is writen together with SET_BATERRY_EXCHANGE request
        /// </summary>
        [DataMember]
        public RSLoggerWriteRTCRequestData WriteToRtcData { get; set; }

        /// <summary>
        /// Verifies this requests content - is completed correctly according to the FCD.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"/>
        /// <exception cref="System.ArgumentOutOfRangeException"/>
        /// <exception cref="System.ArgumentException"/>
        public override void Verify()
        {
            // Base checks run first, so their exceptions come before the RTC check.
            base.Verify();


            // The flag and the payload must agree. RTC data without the flag passes and is left
            // unused by this check.
            if (WriteToRTCRequested && (WriteToRtcData == null))
            {
                throw new System.ArgumentException("Flag WriteToRtc enabled, but WriteToRtcData is null.");
            }
        }

        /// <summary>
        /// Returns a String that represents the current object. 
        /// </summary>
        /// <returns/>
        public override string ToString()
        {
            // Null RTC data prints as an indented "NULL" line, so ToString never throws on it.
            StringBuilder sb = new StringBuilder(base.ToString())
                .AppendLine("class RSLoggerSetBaterryExchangeRequestData:")
                .Append("WriteToRTCRequested = ").AppendLine(this.WriteToRTCRequested.ToString())
                .AppendLine("member class WriteToRtcData = ");
            if (this.WriteToRtcData == null)
            {
                sb.AppendTextWithIndent("NULL");
            }
            else {
                sb.AppendTextWithIndent(this.WriteToRtcData.ToString());
            }

            return sb.ToString();
        }

    }
}
