/*
 * Holds a configuration image read from a device, plus optional clock and device-info data
 * attached afterwards. The constructor enforces the image size. JoinDeviceInfoData enforces the
 * info size, and RtcBasic exposes the clock response through its interface.
 */
using System;
using System.Runtime.Serialization;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    [DataContract]
    public class ULoggerReadConfResponseData : ULoggerResponseData, IReadConfResponseData
    {
        public ULoggerReadConfResponseData(byte nConf, byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The image must be exactly 66048 bytes; any other size throws.
            if (data.Length != 66048)
            {
                throw new ArgumentOutOfRangeException("data");
            }

            ConfData = data;
            NConf = nConf;
        }

        [DataMember]
        public byte NConf { get; private set; }

        [DataMember]
        public byte[] ConfData { get; private set; }

        [DataMember]
        public ULoggerReadFromRtcResponseData ReadFromRtcResponseData { get; set; }

        /// <summary>
        /// Returns null until ReadFromRtcResponseData is assigned. It is not a DataMember, so it is
        /// rebuilt from that property after deserialization.
        /// </summary>
        public IRtcBasic RtcBasic
        {
            get
            {
                return ReadFromRtcResponseData;
            }
        }

        [DataMember]
        public byte[] DeviceInfoData { get; private set; }


        /// <summary>
        /// Replaces any earlier info block. DeviceInfoData stays null until this is called with
        /// exactly 512 bytes.
        /// </summary>
        public void JoinDeviceInfoData(byte[] deviceInfoData)
        {
            if (deviceInfoData == null)
            {
                throw new ArgumentNullException("deviceInfoData");
            }
            if (deviceInfoData.Length != 512)
            {
                throw new ArgumentOutOfRangeException("deviceInfoData");
            }
            DeviceInfoData = deviceInfoData;
        }
    }
}
