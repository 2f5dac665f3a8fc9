/*
 * Describes a configuration write: the merged configuration image, a page mask, and flags for
 * reading, deleting and setting the clock. Verify enforces the sizes and the flag combinations
 * before use.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    public class MultiloggerWriteConfRequestData : OpChainSuccessorRequestData
    {
        #region DataMembers

        [DataMember]
        public bool ReadMeasuredDataRequested { get; set; }

        [DataMember]
        public bool DeleteMeasuredDataRequested { get; set; }

        /// <summary>
        /// Merged pages of configuration.
        /// </summary>
        [DataMember]
        public byte[] ConfData { get; set; }

        [DataMember]
        public BitArray PagesMask { get; set; }

        [DataMember]
        public bool WriteToRTCRequested { get; set; }


        /// <summary>
        /// Data to write to RTC in device, if WriteToRTCRequested is true;
        /// </summary>
        [DataMember]
        public MultiloggerWriteToRtcRequestData WriteToRtcData { get; set; }

        #endregion



        /// <summary>
        /// PagesMask must be set first, because a null value fails on the length check.
        /// </summary>
        public override void Verify()
        {
            base.Verify();


            if (ConfData == null)
            {
                throw new ArgumentNullException("ConfData");
            }

            // The image must be exactly 65536 bytes; any other size throws.
            if (ConfData.Length != 65536)
            {
                throw new ArgumentOutOfRangeException("Invalid length of FlashData.");
            }

            // The mask must hold exactly 256 bits.
            if (PagesMask.Length != 256) //512 convert to 256
            {
                throw new ArgumentOutOfRangeException("Invalid length of PagesMask");
            }

            // This check runs before the deletion rule. So with both flags on and WriteToRtcData
            // null, the caller gets ArgumentException rather than InvalidOperationException.
            if (WriteToRTCRequested && WriteToRtcData == null)
            {
                throw new ArgumentException("Flag WriteToRtc enabled, but WriteToRtcData is null.");
            }

            // Setting the clock is allowed only together with deleting data. For example,
            // WriteToRTCRequested true and DeleteMeasuredDataRequested false throws even when
            // WriteToRtcData is present.
            if (WriteToRTCRequested && !DeleteMeasuredDataRequested)
            {
                throw new InvalidOperationException("It is forbidden to set new time in device without deleting data memory.");
            }
        }
    }
}
