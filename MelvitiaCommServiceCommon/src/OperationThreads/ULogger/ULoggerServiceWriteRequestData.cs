/*
 * Request to write a block of bytes to the ULogger EEPROM at a given address. Data can only be set
 * through the constructor. Verify adds a non-null check on Data to the inherited checks. The
 * KnownType attribute lets the serializer accept WriteEEPROMDigiSondRequestData wherever this type
 * is expected.
 */
using System;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci požadavku zápisu do paměti EEPROM ULogger
    /// </summary>

    #region class ULoggerServiceWriteRequestData

    [DataContract]
    [KnownType(typeof(WriteEEPROMDigiSondRequestData))]
    public class ULoggerServiceWriteRequestData : ULoggerRequestData
    {
        /// <summary>
        /// Has a public setter, so the address can still change after construction.
        /// </summary>
        [DataMember]
        public UInt32 Address{ get; set;}
        [DataMember]
        public byte[] Data { get; private set; }

        #region Constructors

        /// <summary>
        /// init instance
        /// </summary>        
        public ULoggerServiceWriteRequestData(UInt32 aAddress, byte[] aData)
        {
            // The constructor stores both values unchecked. Null Data is caught only when Verify
            // runs.
            this.Address = aAddress;
            this.Data = aData;
        }

        #endregion 

        public override void Verify()
        {
            base.Verify();
            // The length is not checked here. Subclasses add their own length rules.
            if (null == Data)
            {
                throw new ArgumentNullException("Data");
            }
        }
    }

    #endregion

}
