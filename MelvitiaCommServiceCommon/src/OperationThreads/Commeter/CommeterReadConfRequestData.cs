using System;
using System.Text;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Object containing request from 
    /// client to service.
    /// 
    /// Mirrored in Client.
    /// </summary>
    [DataContract]
    public class CommeterReadConfRequestData : CommeterRequestData
    {
        /// <summary>
        /// true, if operation read RTC in Commeter device
        /// </summary>
        [DataMember]
        public bool ReadRTCRequested { get; set; }


        /// <summary>
        /// Method returns complete object content in string.
        /// For debugging purposes.
        /// </summary>
        /// <returns>string contains formated data</returns>
        public override string ToString()
        {
            // The base text comes first, so the output reads from the ancestor class down to this
            // class.
            return new StringBuilder(base.ToString()).
                AppendLine("class CommeterReadConfRequestData:").
                Append("ReadRTCRequested = ").AppendLine(ReadRTCRequested.ToString()).AppendLine().     
                ToString();
        }
    }
}
