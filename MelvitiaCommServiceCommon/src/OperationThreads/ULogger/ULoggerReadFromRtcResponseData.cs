/*
 * Decodes the fixed 8-byte RTC reply of a ULogger. The constructor rejects null and wrong lengths.
 * Inside a try block it then reads the low-voltage flag, builds DtDevice from BCD fields, and
 * stamps DtCommService with the PC's local time. If any step throws, for example because the BCD
 * values do not form a valid date, the exception is caught. ValidDtDevice stays false,
 * ErrMsgForInvalidDtDevice holds the message, and DtDevice and DtCommService keep whatever value
 * they had.
 */
using System;
using System.Runtime.Serialization;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci odpovědi na požadavek čtení RTC 
    /// </summary>

    #region class ULoggerReadFromRtcResponseData

    [DataContract]
    public class ULoggerReadFromRtcResponseData : ULoggerResponseData, IRtcBasic
    {
        /// <summary>
        /// Has no DataMember, so the raw bytes are lost after serialization.
        /// </summary>
        public byte[] data { get; set; }
            
        [DataMember]
        public bool LowVoltageDetect { get; set; }
        [DataMember]
        public bool ValidDtDevice { get; set; }
        /// <summary>
        /// Set only when decoding fails, and null otherwise.
        /// </summary>
        [DataMember]
        public String ErrMsgForInvalidDtDevice { get; set; }        //chybová zpráva, pokud je dtDevice nevalidní

        #region IRtcBasic

        [DataMember]
        public DateTime DtDevice { get; set; }
        /// <summary>
        /// Local PC time taken when the reply was decoded. MsxULoggerHelper writes it into the
        /// record info block.
        /// </summary>
        [DataMember]
        public DateTime DtCommService { get; set; }

        #endregion

 

        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <exception cref="ArgumentNullException">pokud je některý z parametrů null</exception>
        public ULoggerReadFromRtcResponseData(byte[] data)                                  //nemůže to byt jinak, v tomhle pokud data nejsou null, měli bysme mít vždy platný readFromRtc - je to dané logikou a strukturou ondry
        {
            if (null == data)
            {
                throw new ArgumentNullException("data");
            }

            // Offsets 0..7 are read below. Byte 5 is not used.
            if(8 != data.Length){
                throw new ArgumentOutOfRangeException("data");
            }
           
            this.data = data;
            // Cleared before decoding, so any exception inside the try leaves it false.
            this.ValidDtDevice = false;
            try
            {
                // Only bit 0 of byte 0 is used. It is set before the date parsing, so it is kept
                // even when the date turns out invalid.
                this.LowVoltageDetect = ((data[0] & 1) != 0) ? true : false;
                int year = Melvitia.Utils.ConvertUtils.Numerics.BcdToInt(data[7]);
                // Two-digit years above 70 get 1900 added. All others, 70 included, get 2000
                // added.
                year = (year > 70) ? 1900 + year : 2000 + year;

                // The arguments are year, month from byte 6, day from byte 4, hour from byte 3,
                // minute from byte 2 and second from byte 1. An out-of-range value makes the
                // DateTime constructor throw.
                this.DtDevice = new DateTime(year,
                                             Melvitia.Utils.ConvertUtils.Numerics.BcdToInt(data[6]),
                                             Melvitia.Utils.ConvertUtils.Numerics.BcdToInt(data[4]),
                                             Melvitia.Utils.ConvertUtils.Numerics.BcdToInt(data[3]),
                                             Melvitia.Utils.ConvertUtils.Numerics.BcdToInt(data[2]),
                                             Melvitia.Utils.ConvertUtils.Numerics.BcdToInt(data[1])
                                             );
                this.DtCommService = DateTime.Now;

                // Reached only after every step has succeeded.
                this.ValidDtDevice = true;
            }
            catch(Exception e)
            {
                // Only the message is kept. The exception does not propagate further.
                ErrMsgForInvalidDtDevice = e.Message;
            }
            
        }


        #endregion

    
    }
    #endregion
 

}
