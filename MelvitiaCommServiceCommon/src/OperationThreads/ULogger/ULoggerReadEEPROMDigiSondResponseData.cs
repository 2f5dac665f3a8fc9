using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci odpovědi na požadavek přečtení úseku paměti ULogger DigiSond
    /// </summary>

    #region class ULoggerReadEEPROMDigiSondResponseData

    /// <summary>
    /// Odpověď na čtení paměti z EEPROM pro DigiSond
    /// </summary>
    [DataContract]
    public class ULoggerReadEEPROMDigiSondResponseData : ULoggerServiceReadResponseData, IEEPROMDigiSondResponseData
    {
        #region IEEPROMDigiSondResponseData

        public byte[] EEPROMDigiSondData
        {
            // Same array as the base Data field, not a copy, and null until Data is set.
            get { return Data; }
        }

        #endregion
    }
    #endregion

}
