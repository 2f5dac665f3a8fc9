/*
 * A request to read the DigiSond EEPROM of one Multilogger input, chosen by an index that is fixed
 * at construction.
 */
using System;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    public class MultiloggerReadEEPROMDigiSondRequestData : MultiloggerRequestData
    {
        [DataMember]
        public byte InputIndex { get; private set; }

        public MultiloggerReadEEPROMDigiSondRequestData(byte aInputIndex)
        {
            this.InputIndex = aInputIndex;
        }

        public override void Verify()
        {
            base.Verify();

            // Only indices 0–3 pass, which gives four selectable inputs. The byte type already
            // rules out negative values.
            if (this.InputIndex > 3)
            {
                throw new ArgumentOutOfRangeException("InputIndex");
            }
        }
    }
}
