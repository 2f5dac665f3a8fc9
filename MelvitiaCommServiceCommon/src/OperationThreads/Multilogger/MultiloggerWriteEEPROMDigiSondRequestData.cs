/*
 * Carries an input index and a 20-byte block to write for one input. The constructor stores both
 * without checks; only Verify enforces the index range and the block size.
 */
using System;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    public class MultiloggerWriteEEPROMDigiSondRequestData : MultiloggerRequestData
    {
        #region Ctor
        public MultiloggerWriteEEPROMDigiSondRequestData(byte aInputIndex, byte[] aData)
        {
            InputIndex = aInputIndex;
            Data = aData;
        }
        #endregion

        #region DataMembers
        [DataMember]
        public byte InputIndex { get; private set; }

        [DataMember]
        public byte[] Data { get; private set; }
        #endregion


        #region Virtuals
        public override void Verify()
        {
            base.Verify();

            // Only indexes 0 to 3 are valid; e.g. 4 throws.
            if (InputIndex > 3)
            {
                throw new ArgumentOutOfRangeException("InputIndex");
            }

            if (Data == null)
            {
                throw new ArgumentNullException("Data");
            }

            // The block must be exactly 20 bytes.
            if (Data.Length != 20)
            {
                throw new ArgumentOutOfRangeException("Data");
            }
        }
        #endregion
    }
}
