namespace Melvitia.CommService.Common
{
    /// <summary>
    /// Implemented by responses that carry a DigiSond EEPROM image.
    /// </summary>
    public interface IEEPROMDigiSondResponseData
    {
        /// <summary>
        /// Gets EEPROM data read from DigiSond.
        /// </summary>
        byte[] EEPROMDigiSondData { get; }
    }
}
