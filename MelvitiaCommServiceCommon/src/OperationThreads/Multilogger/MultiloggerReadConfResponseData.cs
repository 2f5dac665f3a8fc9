/*
 * Holds a Multilogger configuration read result. It has a mandatory 65536-byte configuration image
 * given at construction, an RTC read result assigned separately, and a 512-byte device info block
 * attached later by JoinDeviceInfoData.
 */
namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    using System;
    using System.Runtime.Serialization;

    using Melvitia.CommService.Common.Common;

    [DataContract]
    public class MultiloggerReadConfResponseData : MultiloggerResponseData, IReadConfResponseData  
    {
        public MultiloggerReadConfResponseData(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (data.Length != 65536) throw new ArgumentOutOfRangeException("data");
            this.ConfData = data;
        }

        [DataMember]
        public byte[] ConfData { get; private set; }
        
        [DataMember]
        public MultiloggerReadFromRtcResponseData ReadFromRtcRespData { get; set; }
        
        /// <summary>
        /// Exposes the RTC result through IRtcBasic. It returns null until ReadFromRtcRespData is
        /// assigned.
        /// </summary>
        public IRtcBasic RtcBasic { get { return ReadFromRtcRespData; } }

        [DataMember]
        public byte[] DeviceInfoData { get; private set; }

        public void JoinDeviceInfoData(byte[] deviceInfoData)
        {
            if (deviceInfoData == null) throw new ArgumentNullException("deviceInfoData");
            // 0x200 is 512 bytes. Any other size throws, and a block joined earlier stays in
            // place.
            if (deviceInfoData.Length != 0x200) throw new ArgumentOutOfRangeException("deviceInfoData");

            DeviceInfoData = deviceInfoData;
        }
    }
}
