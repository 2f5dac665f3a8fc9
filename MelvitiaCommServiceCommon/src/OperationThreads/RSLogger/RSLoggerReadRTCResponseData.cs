/*
 * Holds an RSLogger RTC read result: the device and service clock values, a validity flag with its
 * error message, a low-voltage flag, and the alarm minute, hour and day. It is built either from
 * raw device bytes, which ReadRTCResponseHelper parses, or from two given times.
 */
using System;
using System.Runtime.Serialization;
using Melvitia.CommService.Common.Common;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    [DataContract]
    public class RSLoggerReadRTCResponseData : RSLoggerResponseData, IMultiloggerRSLoggerReadRTCResponse, IRtcBasic
    {
        [DataMember]
        public byte[] data { get; set; }
        
        [DataMember]
        public bool ValidDtDevice { get; set; }

        [DataMember]
        public string ErrMsgForInvalidDtDevice { get; set; }

        [DataMember]
        public bool LowVoltageDetect { get; set; }

        [DataMember]
        public DateTime DtDevice { get; set; }

        [DataMember]
        public DateTime DtCommService { get; set; }

        [DataMember]
        public byte MinuteAlarm { get; set; }

        [DataMember]
        public byte HourAlarm { get; set; }

        [DataMember]
        public byte DayAlarm { get; set; }

        public RSLoggerReadRTCResponseData(byte[] data)
        {
            // All parsing is done by the helper, which fills this instance's properties from data.
            ReadRTCResponseHelper.ReadFromRtcCreateResponseData(data, this);
        }

        public RSLoggerReadRTCResponseData(DateTime aDtDevice, DateTime aDtCommService)
        {
            DtDevice = aDtDevice;
            DtCommService = aDtCommService;
            ValidDtDevice = true;
            // The time-only constructor produces a record with a valid device time, no low-voltage
            // flag, zeroed alarms and no raw bytes.
            LowVoltageDetect = false;
            MinuteAlarm = 0;
            HourAlarm = 0;
            DayAlarm = 0;
            data = null;
        }
    }
}
