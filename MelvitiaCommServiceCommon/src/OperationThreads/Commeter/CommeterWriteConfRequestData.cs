using System;
using System.Text;
using System.Runtime.Serialization;
using Melvitia.CommService.Common.Constants;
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
    public class CommeterWriteConfRequestData : CommeterRequestData
    {
        /// <summary>
        /// true, if operation before write configuration reads data memory
        /// </summary>
        [DataMember]
        public bool ReadMeasuredDataRequested { get; set; }

        /// <summary>
        /// true, if operation after write configuration erases whole data memory
        /// </summary>
        [DataMember]
        public bool DeleteMeasuredDataRequested { get; set; }

        /// <summary>
        /// false  old machines
        /// true default for new machines
        /// </summary> 
        [DataMember]
        public bool AllowWriteToReadOnlyArea { get; set; }

        /// <summary>
        /// object cantaining data to write into device data memory
        /// </summary>
        [DataMember]
        public byte[] ConfData { get; set; }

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
        /// inherited method validates correctness of the data.
        /// </summary>
        public override void Verify()
        {
            // The base checks run before this class's own fields are looked at.
            base.Verify();

            if (ConfData == null)
                throw new ArgumentNullException("ConfData");

            // ConfData must be exactly 256 bytes, matching the buffer size of the
            // read-configuration response.
            if (ConfData.Length != 256)
                throw new ArgumentOutOfRangeException("Invalid length of Data property");

            // Same rule as the battery-exchange request: the RTC flag needs data.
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
            // ToString allows a null ConfData, so it can be called before Verify has run.
            StringBuilder sb = (new System.Text.StringBuilder(base.ToString())).
                AppendLine("class CommeterWriteConfRequestData:").
                Append("ReadMeasuredDataRequested = ").AppendLine(ReadMeasuredDataRequested.ToString()).
                Append("DeleteMeasuredDataRequested = ").AppendLine(DeleteMeasuredDataRequested.ToString()).
                Append("AllowWriteToReadOnlyArea = ").AppendLine(AllowWriteToReadOnlyArea.ToString()).
                AppendLine("ConfData = ").AppendLine(ConfData == null ? "NULL" : StringHelper.DataToNiceString(ConfData)).
                Append("WriteToRTCRequested = ").AppendLine(WriteToRTCRequested.ToString()).
                AppendLine("member class WriteToRtcData = ");
            if (WriteToRtcData == null)
                sb.AppendTextWithIndent("NULL");
            else
                sb.AppendTextWithIndent(WriteToRtcData.ToString());

            return sb.ToString();
        }
    }

}
