/*
 * Pairs the raw data-memory bytes read from a ULogger with the configuration response that goes
 * with them. Both are required to be non-null. MsxULoggerHelper uses Data as the device data
 * block, and takes ConfData, DeviceInfoData and RtcBasic from ReadConfData.
 */
using System;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci paměti dat ULogger
    /// </summary>

    #region class ULoggerReadDataMemoryResponseData

    /// <summary>
    /// Odpověď na čtení paměti dat
    /// </summary>
    [DataContract]
    public class ULoggerReadDataMemoryResponseData : ULoggerResponseData, IRecordsResponseData
    {
        #region Constructors

        /// <summary>
        /// The two arguments are checked in order, so when both are null the error names data.
        /// </summary>
        public ULoggerReadDataMemoryResponseData(byte[] data, ULoggerReadConfResponseData readConfData)
        {
            if (null == data)
            {
                throw new ArgumentNullException("data");
            }

            if (null == readConfData)
            {
                throw new ArgumentNullException("readConfData");
            }

            // Both objects are stored by reference, and the length of data is not checked.
            this.Data = data;
            this.ReadConfData = readConfData;
        }

        #endregion

        #region DataMembers

        [DataMember]
        public byte[] Data { get; private set; }

        [DataMember]
        public ULoggerReadConfResponseData ReadConfData { get; private set; }

        #endregion
    }

    #endregion

}
