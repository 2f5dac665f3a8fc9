using System;
using System.Text;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Object containing data to write into device RTC.
    /// Using of class CommeterWriteRTCRequestData is better way to pass data from server to the client
    /// </summary>
    [DataContract]
    public class CommeterWriteRTCRequestData : CommeterRequestData
    {
        /// <summary>
        /// date and time to write into device RTC
        /// </summary>
        [DataMember]
        public DateTime DtDevice { get; set; }

        /// <summary>
        /// date and time of the client / server PC
        /// </summary>
        [DataMember]
        public DateTime DtCommService { get; set; }

        /// <summary>
        /// method returns complete object content in string
        /// </summary>
        /// <returns>string contains formated data</returns>
        public override string ToString()
        {
            // The output has no "=" after DtCommService, unlike the other fields.
            return new StringBuilder(base.ToString()).
                AppendLine("class CommeterWriteRTCRequestData:").
                Append("DtDevice = ").AppendLine(DtDevice.ToString()).
                Append("DtCommService").AppendLine(DtCommService.ToString()).
                ToString();
        }
    }
}
