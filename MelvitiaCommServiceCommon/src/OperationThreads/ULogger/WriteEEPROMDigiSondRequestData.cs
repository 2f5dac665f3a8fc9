/*
 * A fixed-address variant of the EEPROM service write. The constructor always passes 0x8C000000 as
 * the address. Verify requires exactly 20 bytes of Data, on top of the base null check.
 */
using System;
using System.Runtime.Serialization;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci požadavku zápisu do paměti EEPROM ULogger DigiSond
    /// </summary>

    #region class WriteEEPROMDigiSondRequestData

    [DataContract]
    public class WriteEEPROMDigiSondRequestData : ULoggerServiceWriteRequestData
    {
        /// <summary>
        /// Address keeps the public setter from the base class, so the constant holds only as long
        /// as no caller reassigns it.
        /// </summary>
        public WriteEEPROMDigiSondRequestData(byte[] aData)
            : base(0x8C000000u, aData)
        {
            /* nic nedělám */
        }

        public override void Verify()
        {
            // The base check runs first, so null Data raises ArgumentNullException before
            // Data.Length is read.
            base.Verify();
            if (this.Data.Length != 20)
            {
                throw new ArgumentOutOfRangeException("Data");
            }
        }
    }

    #endregion
}
