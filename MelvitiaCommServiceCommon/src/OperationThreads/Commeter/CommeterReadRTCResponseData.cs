using System;
using System.Runtime.Serialization;
using Melvitia.Utils.ConvertUtils;


namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Object containing response from service to the client.
    /// </summary>
    [DataContract]
    public class CommeterReadRTCResponseData : CommeterResponseData, IRtcBasic
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="data">raw RTC data</param>
        public CommeterReadRTCResponseData(byte[] data)
        {
            // Raw bytes are stored before decoding, so they stay available even when the date is
            // invalid.
            this.data = data;
            ValidDtDevice = false;

            try
            {
                // Each field is split into a tens digit and a units digit in separate bytes, e.g.
                // data[12]=2 and data[11]=3 give 23, which becomes 2023; a value of 80 or more
                // becomes 19xx.
                int year = (data[12] * 10 + data[11]);
                if (year < 80)
                    year += 2000;
                else
                    year += 1900;

                int month = data[10] * 10 + data[9];
                int day = data[8] * 10 + data[7];

                // Only the low 3 bits of the hour tens byte are used, so any flag bits above them
                // are dropped.
                int hour = (data[5] & 0x07) * 10 + data[4];
                // The units digits of minutes and seconds go through BCD decoding, while the other
                // digits are used as plain values.
                int min = data[3] * 10 + Numerics.BcdToInt(data[2]);
                int sec = data[1] * 10 + Numerics.BcdToInt(data[0]);

                // An out-of-range field makes the DateTime constructor throw, and a short array
                // throws on indexing; in both cases the catch below runs.
                DtDevice = new DateTime(year, month, day, hour, min, sec);
                // The PC time is recorded only after a successful decode, so it stays default when
                // ValidDtDevice is false.
                DtCommService = DateTime.Now;
                ValidDtDevice = true;
            }
            catch (Exception e)
            {
                // No exception leaves the constructor; callers must check ValidDtDevice and read
                // this message instead.
                ErrMsgForInvalidDtDevice = e.Message;
            }
        }

        /// <summary>
        /// Gets read data from device.
        /// </summary>
        [DataMember]
        public byte[] data { get; set; }


        #region Interface IRtcBasic



        /// <summary>
        /// true, if DtDevice is valid
        /// </summary>
        [DataMember]
        public bool ValidDtDevice { get; set; }

        /// <summary>
        /// Gets flag informing that voltage on device battery is below certain limit.
        /// true = device battery is lower than limit, i.e. device could loose data
        /// </summary>
        public bool LowVoltageDetect
        {
            // This device's RTC data carries no low-voltage flag, so the value is always false.
            get { return false; } // CommeterReadRTC doesn't have LowVoltageDetect
        }

        /// <summary>
        /// ErrMsg for invalid ErrMsgForInvalidDtDevice
        /// </summary>
        [DataMember]
        public string ErrMsgForInvalidDtDevice { get; set; }

        /// <summary>
        /// Gets current date and time in device RTC
        /// </summary>
        [DataMember]
        public DateTime DtDevice { get; set; }

        /// <summary>
        /// Gets computer date and time,
        /// when date and time was read from device.
        /// </summary>
        [DataMember]
        public DateTime DtCommService { get; set; }

        #endregion

    }
}
