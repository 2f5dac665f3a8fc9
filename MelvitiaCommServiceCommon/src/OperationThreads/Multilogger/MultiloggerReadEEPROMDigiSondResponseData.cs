/*
 * Pairs the DigiSond EEPROM bytes read back with the input index they came from. The constructor
 * stores both as given and checks neither the index range nor the array.
 */
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    public class MultiloggerReadEEPROMDigiSondResponseData : MultiloggerResponseData, IEEPROMDigiSondResponseData
    {
        [DataMember]
        public byte InputIndex { get; private set; }

        [DataMember]
        public byte[] EEPROMDigiSondData { get; private set; }

        public MultiloggerReadEEPROMDigiSondResponseData(byte aInputIndex, byte[] aEEPROMDigiSondData)
        {
            this.InputIndex = aInputIndex;
            this.EEPROMDigiSondData = aEEPROMDigiSondData;
        }
    }
}
