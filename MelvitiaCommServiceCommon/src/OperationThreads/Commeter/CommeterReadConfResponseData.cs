using System;
using System.Runtime.Serialization;
using Melvitia.Utils.ConvertUtils;


namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Object containing response from service to the client.
    /// </summary>
    [DataContract]
    public class CommeterReadConfResponseData : CommeterResponseData, IReadConfResponseData
    {
        /// <summary>
        /// ConfData has a private setter, so this 256-byte buffer is the only array the response
        /// carries; callers fill it in place.
        /// </summary>
        public CommeterReadConfResponseData()
        {
            ConfData = new byte[256];
        }


        #region Interface IReadConfResponseData

        /// <summary>
        /// Gets read data of device configuration.
        /// </summary>
        [DataMember]
        public byte[] ConfData { get; private set; }

        #endregion

        /// <summary>
        /// Gets Firmware version read form device.
        /// </summary>
        [DataMember]
        public byte FwVer { get; set; }

        /// <summary>
        /// Gets RTC read from device.
        /// </summary>
        [DataMember]
        public CommeterReadRTCResponseData RTCResponseData { get; set; }

        #region Interface IReadConfResponseData
        /// <summary>
        /// Get RTC  from device.
        /// </summary>
        public IRtcBasic RtcBasic
        {
            // The same object is returned under the IRtcBasic view, so it is null whenever
            // RTCResponseData is null.
            get { return RTCResponseData; }
        }
        #endregion
    }
}
