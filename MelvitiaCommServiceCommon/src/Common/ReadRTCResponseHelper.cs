using System;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.Common
{
    /// <summary>
    /// Decodes the 16-byte RTC response shared by several logger types into an
    /// IMultiloggerRSLoggerReadRTCResponse.
    /// </summary>
    public static class ReadRTCResponseHelper
    {
        #region Response RTC data  (Multilogger and RSLogger and Commeter(Read RT

        /// <summary>
        /// convert raw data from 7E+0Ah (MultiloggerReadRCT) or  (RSLoggerReadRCT) or (Commeter) command on response object
        /// </summary>
        /// <param name="data">raw data of response</param>
        /// <param name="response">destination object for response parsed data</param>
        public static void ReadFromRtcCreateResponseData(byte[] data, IMultiloggerRSLoggerReadRTCResponse response)
        {
            // Exactly 16 bytes are required; a null array throws NullReferenceException here.
            if (data.Length != 16)
                throw new ArgumentOutOfRangeException("data");

            // The raw data is stored and the result marked invalid before decoding, so a failed
            // decode still leaves the raw bytes in place.
            response.data = data;
            response.ValidDtDevice = false;
            try
            {
                #region Multilogger RealTimeClock commands
                // Real Time Clock cmd    function          comment
                //  D7(80)                 CONTROL_1
                //  D6(40)                 CONTROL_2
                //  D5(20)                 X
                //  D4(10)                 SEC              -> In Multilogger Serial code 0
                //  D3(08)                 MINUTE           -> Multilogger                1
                //  D2(04)                 HOUR             -> Multilogger                2   
                //  D1(02)                 DAY              -> Multilogger                4
                //  D0(01)                 WEEKDAY          -> Multilogger                5
                //  C7(80)                 CENTURY          -> Multilogger                8
                //  C6(40)                 MONTH            -> Multilogger                7
                //  C5(20)                 YEAR             -> Multilogger                6
                //  C4(10)                 MIN ALARM        -> Multilogger                9        
                //  C3(08)                 HOUR ALARM       -> Multilogger                10
                //  C2(04)                 DAY ALARM        -> Multilogger                11
                //  C1(02)                 WKDAY ALARM      -> Multilogger                12
                //  C0(01)                 TIMER_CLOCKOUT   -> Multilogger                13
                //  B7(80)                 TIMER_COUNTDOWN
                //  B6(40)                 TIMER_VALUE
                #endregion

                response.LowVoltageDetect = ((data[2] & 0x80) != 0);
                // A two-digit BCD year above 70 becomes 19xx and 70 or below becomes 20xx, e.g.
                // 0x23 gives 2023 and 0x85 gives 1985.
                int year = Numerics.BcdToInt(data[8]);
                year = (year > 70)
                       ? (year + 1900)
                       : (year + 2000);
                // Bit 7 of the seconds byte is the low-voltage flag read above, so it is masked
                // off before the seconds are decoded.
                response.DtDevice = new DateTime(
                    year,
                    Numerics.BcdToInt(data[7]),   // month
                    Numerics.BcdToInt(data[5]),   // day
                    Numerics.BcdToInt(data[4]),   // hour
                    Numerics.BcdToInt(data[3]),   // min
                    Numerics.BcdToInt((byte)(data[2] & 0x7F)));   // sec
                // The PC time is taken right after decoding, so it matches the device reading.
                response.DtCommService = DateTime.Now;
                // The alarm bytes are copied raw, with no BCD decoding.
                response.MinuteAlarm = data[9];
                response.HourAlarm = data[10];
                response.DayAlarm = data[11];
                // This is set only when everything above succeeded; otherwise the error message
                // below is filled in.
                response.ValidDtDevice = true;
            }
            catch (Exception e)
            {
                // Errors are reported through the response rather than thrown.
                response.ErrMsgForInvalidDtDevice = e.Message;
            }
        }

        #endregion
    }
}
