using System;
using System.Linq;
using System.Runtime.Serialization;
using Melvitia.CommService.Common.OperationThreads.Commeter;

namespace Melvitia.CommService.Common.OperationThreads.MspBootloader
{
    /// <summary>
    /// Object containing request from 
    /// client to service.
    /// 
    /// Mirrored in Client.
    /// </summary>
    [DataContract]
    public class MspBootloaderUpgradeFWRequestData : MspBootloaderRequestData
    {
        /// <summary>
        /// Data for MSP addresses 00FFFFi0 to 00FFFFi7,
        /// these addresses contain the Reset and NMI vectors.
        /// Value 0xFF must be sent if they are not being written!
        /// </summary>
        [DataMember]
        public byte[] ResetVectors { get; set; }

        /// <summary>
        /// Starting at address 0x01A00 (BSL FW).
        /// </summary>
        [DataMember]
        public byte[] BslFw { get; set; }

        /// <summary>
        /// Address-wise mask of data to program.
        /// </summary>
        [DataMember]
        public bool[] BslFwMask { get; set; }

        /// <summary>
        /// Starting at address 0x3600 to device memory end (main FW).
        /// </summary>
        [DataMember]
        public byte[] Fw { get; set; }

        /// <summary>
        /// Address-wise mask of data to program.
        /// </summary>
        [DataMember]
        public bool[] FwMask { get; set; }


        /// <summary>
        /// Inherited method verifies whether data inside class object is formally correct.
        /// </summary>
        public override void Verify()
        {
            // A missing reset-vector block is filled with 32 bytes of 0xFF, so the device leaves
            // those addresses as they are instead of the request failing.
            if (ResetVectors == null)
            {
                ResetVectors = new byte[32];
                for (int i = 0; i < 32; i++)
                    ResetVectors[i] = 0xFF;
            }

            // Null checks come before the length checks so that a missing array raises
            // ArgumentNullException rather than a NullReferenceException on Length.
            if (BslFw == null)
               throw new ArgumentNullException("BslFw", "BslFw must not be null.");

            if (BslFwMask == null)
               throw new ArgumentNullException("BslFwMask", "BslFwMask must not be null.");

            if (Fw == null)
                throw new ArgumentNullException("Fw", "Fw must not be null.");

            if (FwMask == null)
                throw new ArgumentNullException("FwMask", "FwMask must not be null.");


            // The default block built above is 32 bytes long, so it always passes this check; only
            // a block supplied by the caller can fail it.
            if (ResetVectors.Length != 32)
                throw new ArgumentOutOfRangeException("ResetVectors");

            // Each image and its mask are indexed address by address, so all four arrays must be
            // exactly 154624 entries long and line up one to one.
            if (BslFw.Length != 154624)
                throw new ArgumentOutOfRangeException("BslFw");

            if (BslFwMask.Length != 154624)
                throw new ArgumentOutOfRangeException("BslFwMask");

            if (Fw.Length != 154624)
                throw new ArgumentOutOfRangeException("Fw");

            if (FwMask.Length != 154624)
                throw new ArgumentOutOfRangeException("FwMask");
        }


    }
}
