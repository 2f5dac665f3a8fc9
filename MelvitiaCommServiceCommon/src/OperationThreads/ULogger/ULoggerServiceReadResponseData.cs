using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci odpovědi na požadavek přečtení úseku paměti ULogger
    /// </summary>

    #region ULoggerServiceReadResponseData

    /// <summary>
    /// Odpověď na čtení paměti z EEPROM pro service
    /// </summary>
    [DataContract]
    public class ULoggerServiceReadResponseData : ULoggerResponseData
    {
        /// <summary>
        /// Data načtená z EEPROM
        /// </summary>
        [DataMember]
        public byte[] Data;
    }
    #endregion

}
