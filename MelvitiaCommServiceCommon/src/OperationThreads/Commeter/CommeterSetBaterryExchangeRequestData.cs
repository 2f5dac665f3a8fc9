using System;
using System.Text;
using System.Runtime.Serialization;
using Melvitia.StringUtils;

namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Object containing request from 
    /// client to service.
    /// 
    /// Mirrored in Client.
    /// </summary>
    [DataContract]
    public class CommeterSetBaterryExchangeRequestData : CommeterRequestData
    {

        /// <summary>
        /// true, if operation write RTC after write
        /// configuration and erase data memory
        /// </summary>
        [DataMember]
        public bool WriteToRTCRequested { get; set; }

        /// <summary>
        /// object cantaing data to write into device RTC
        /// </summary>
        [DataMember]
        public CommeterWriteRTCRequestData WriteToRtcData { get; set; }

        /// <summary>
        /// inherited method for verify data inside class object (on the client side)
        /// </summary>
        public override void Verify()
        {
            // The base checks run first, then the check that depends on the RTC flag.
            base.Verify();
 
            // Requesting an RTC write without data to write is rejected.
            if (WriteToRTCRequested && (WriteToRtcData == null))
                throw new ArgumentException("Flag WriteToRtc enabled, but WriteToRtcData is null.");

        }

        /// <summary>
        /// Method returns complete object content in string.
        /// For debugging purposes.
        /// </summary>
        /// <returns>string contains formated data</returns>
        public override string ToString()
        {
            // WriteToRtcData is written indented below this class's own fields.
            StringBuilder sb = (new System.Text.StringBuilder(base.ToString())).
                AppendLine("class CommeterSetBaterryExchangeRequestData:").
                Append("WriteToRTCRequested = ").AppendLine(WriteToRTCRequested.ToString()).
                AppendLine("member class WriteToRtcData = ");
            // A null WriteToRtcData is printed as NULL, so ToString never throws here.
            if (WriteToRtcData == null)
                sb.AppendTextWithIndent("NULL");
            else
                sb.AppendTextWithIndent(WriteToRtcData.ToString());

            return sb.ToString();
        }
    }
}
