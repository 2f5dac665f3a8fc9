using System.Runtime.Serialization;
using Melvitia.CommService.Common.Common;
using System;
using System.Linq;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    /// <summary>
    /// Response of query for reading real time clock.
    /// </summary>
    [DataContract]
    public class MultiloggerReadFromRtcResponseData : MultiloggerResponseData, IMultiloggerRSLoggerReadRTCResponse, IRtcBasic 
    {
        #region Dataambers
        /// <summary>
        /// Not a DataMember, so the raw bytes are not carried across serialization.
        /// </summary>
        public byte[] data { get; set; }

        /// <summary>
        /// Is DtDevice in subset (SN1990+ and 2000-2099 here too, this is applicable for RSLogger too)
        /// </summary>
        [DataMember]
        public bool ValidDtDevice { get; set; }

        [DataMember]
        public string ErrMsgForInvalidDtDevice { get; set; }

        [DataMember]
        public bool LowVoltageDetect { get; set; }


        /// <summary>
        /// Time read from device
        /// </summary>
        [DataMember]
        public DateTime DtDevice { get; set; }


        /// <summary>
        /// Time in device at moment of commserver reads value (of tx-byte)
        /// </summary>
        [DataMember]
        public DateTime DtCommService { get; set; }


        [DataMember]
        public byte MinuteAlarm { get; set; }

        [DataMember]
        public byte HourAlarm { get; set; }

        [DataMember]
        public byte DayAlarm { get; set; }
        #endregion

        #region Ctors

        /// <summary>
        /// All fields are filled in by the shared helper from the raw clock response.
        /// </summary>
        public MultiloggerReadFromRtcResponseData(byte[] data) 
        {
            ReadRTCResponseHelper.ReadFromRtcCreateResponseData(data, this);
        }

        #endregion
    }
}
