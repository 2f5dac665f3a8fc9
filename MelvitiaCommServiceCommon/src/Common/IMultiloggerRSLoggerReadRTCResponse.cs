/*
 * Contract for a parsed RTC reply. ReadFromRtcCreateResponseData keeps the 16 raw bytes in data
 * and sets ValidDtDevice true only after DtDevice parses; otherwise it sets
 * ErrMsgForInvalidDtDevice.
 */
using System;

namespace Melvitia.CommService.Common.Common
{
    public interface IMultiloggerRSLoggerReadRTCResponse
    {
        byte[] data { get; set; }
        bool ValidDtDevice { get; set; }
        string ErrMsgForInvalidDtDevice { get; set; }
        bool LowVoltageDetect { get; set; }
        DateTime DtDevice { get; set; }
        DateTime DtCommService { get; set; }
        byte MinuteAlarm { get; set; }
        byte HourAlarm { get; set; }
        byte DayAlarm { get; set; }
    }
}
