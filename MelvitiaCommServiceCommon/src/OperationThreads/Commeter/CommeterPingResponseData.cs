using System;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Object containing response from service to the client.
    /// </summary>
    [DataContract]
    public class CommeterPingResponseData : CommeterResponseData, IPingResponseData
    {
        #region Interface IPingResponseData

        /// <summary>
        /// Gets serial number of detected device.
        /// </summary>
        [DataMember]
        public int SerialNumber { get; set; }

        /// <summary>
        /// Gets text description of detected device.
        /// </summary>
        [DataMember]
        public string DeviceDescription { get; set; }

        /// <summary>
        /// Gets device kind as raw number with binary fags.
        /// </summary>
        [DataMember]
        public ushort Kind { get; set; }

        #endregion

        /// <summary>
        /// High byte of the device status word, sent as a separate byte next to StatusWordLo.
        /// </summary>
        [DataMember]
        public byte StatusWordHi { get; set; }

        [DataMember]
        public byte StatusWordLo { get; set; }
    }
}
