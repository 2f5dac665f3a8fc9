/*
 * A read-configuration request with a 256-bit page mask and two read flags, both of which the
 * constructor sets to true.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    public class MultiloggerReadConfRequestData : MultiloggerRequestData
    {
        [DataMember]
        private BitArray pagesMask;

        public MultiloggerReadConfRequestData()
        {
            ReadDevicePcTime = true;
            ReadDeviceInfoData = true;
        }

        public BitArray PagesMask
        {
            get { return pagesMask; }
            set
            {
                pagesMask = value;
                // Assigning a mask verifies it immediately, so a mask whose length is not 256 bits
                // throws at assignment time.
                Verify();
            }
        }

        public override void Verify()
        {
            base.Verify();
            if (pagesMask.Length != 256) throw new ArgumentOutOfRangeException("Invalid length of PagesMask");
        }

        [DataMember]
        public bool ReadDevicePcTime { get; set; }

        [DataMember]
        public bool ReadDeviceInfoData { get; set; }
    }
}
