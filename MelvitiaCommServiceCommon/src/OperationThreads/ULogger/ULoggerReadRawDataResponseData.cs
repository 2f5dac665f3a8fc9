using System;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci odpovědi na požadavek čtení surových dat z paměti ULogger
    /// </summary>

    #region class ULoggerReadRawDataResponseData

    [DataContract]
    public class ULoggerReadRawDataResponseData : ULoggerResponseData
    {
        #region DataMembers

        [DataMember]
        public byte[] Data { get; private set; }
            
        #endregion

        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <exception cref="ArgumentNullException">pokud je některý z parametrů null</exception>
        public ULoggerReadRawDataResponseData(byte[] data)
        {
            if (null == data)
            {
                throw new ArgumentNullException("data");
            }

            // The raw-data reply must be exactly 0x28 = 40 bytes.
            if (data.Length != 0x28)
            {
                throw new ArgumentOutOfRangeException("data");
            }

            this.Data = data;
        }

        #endregion
     }
    #endregion
 

}
