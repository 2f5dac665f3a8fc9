using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.StringUtils;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    /// <summary>
    /// RSLogger specific request data wrapper 
    /// </summary>
    [DataContract]
    public class RSLoggerWriteConfRequestData : RSLoggerRequestData
    {
        /// <summary>
        /// These flags are only carried and printed; Verify does not check them.
        /// </summary>
        [DataMember]
        public bool ReadMeasuredDataRequested { get; set; }

        [DataMember]
        public bool DeleteMeasuredDataRequested { get; set; }

        [DataMember]
        public bool AllowWriteToReadOnlyArea { get; set; }

        /// <summary>
        /// Configuration block data for write to device [512B]
        /// </summary>
        [DataMember]
        public byte[] ConfData { get; set; }

        /// <summary>
        /// Write to RTC together with WRITE_CONF request requested (true)
        /// </summary>
        [DataMember]
        public bool WriteToRTCRequested { get; set; }

        /// <summary>
        /// Device RTC is writen together with WRITE_CONF request
        /// </summary>
        [DataMember]
        public RSLoggerWriteRTCRequestData WriteToRtcData { get; set; }


        /// <summary>
        /// <para>[RSLOGGER SPECIFIC]</para>
        /// <para>True when expected WRITE_CONF request to be sent for clear counter in device</para>
        /// <para>False when we write into RTC to delete start counter for specific reason</para>
        /// <para>(i.e. to not reset the condition for checkpoint and batery level check after stop meassuring)</para>
        /// </summary>
        [DataMember]
        public bool ClearCounterRequested { get; set; }

        /// <summary>
        /// Verifies this requests content - is completed correctly according to the FCD.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"/>
        /// <exception cref="System.ArgumentOutOfRangeException"/>
        /// <exception cref="System.ArgumentException"/>
        public override void Verify()
        {
            base.Verify();

            if (ConfData == null)
            {
                throw new System.ArgumentNullException("ConfData");
            }

            // The configuration block must be exactly 512 bytes, so 511 or 513 bytes both throw.
            if (ConfData.Length != 512)
            {
                throw new System.ArgumentOutOfRangeException("Invalid length of Data property");
            }

            // Writing the clock together with the configuration needs the RTC payload; a set flag
            // with null data is rejected.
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
            StringBuilder sb = new StringBuilder(base.ToString())
                .AppendLine("class RSLoggerWriteConfRequestData:")
                .Append("ReadMeasuredDataRequested = ").AppendLine(this.ReadMeasuredDataRequested.ToString())
                .Append("DeleteMeasuredDataRequested = ").AppendLine(this.DeleteMeasuredDataRequested.ToString())
                .Append("AllowWriteToReadOnlyArea = ").AppendLine(this.AllowWriteToReadOnlyArea.ToString())
                .AppendLine("ConfData = ").AppendLine(this.ConfData == null ? "NULL" : StringHelper.DataToNiceString(this.ConfData))
                .Append("WriteToRTCRequested = ").AppendLine(this.WriteToRTCRequested.ToString())
                .AppendLine("member class WriteToRtcData = ");
            
            if (this.WriteToRtcData == null)
            {
                sb.AppendTextWithIndent("NULL");
            }
            else
            {
                sb.AppendTextWithIndent(this.WriteToRtcData.ToString());
            }
            // Printed after the RTC block, so it follows that block's indented text.
            sb.Append("ClearCounterRequested=").AppendLine(ClearCounterRequested.ToString());

            return sb.ToString();
        }
    }
}
