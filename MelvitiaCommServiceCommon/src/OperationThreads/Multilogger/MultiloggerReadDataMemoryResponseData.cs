/*
 * Pairs the raw data-memory bytes read from a multilogger with the configuration response from the
 * same read. Both are required at construction and cannot be replaced afterwards.
 */
using System;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    public class MultiloggerReadDataMemoryResponseData : MultiloggerResponseData, IRecordsResponseData
    {
        #region CTOR

        /// <summary>
        /// Both arguments must be non-null; data has no length check, and neither array is copied.
        /// </summary>
        public MultiloggerReadDataMemoryResponseData(byte[] data, MultiloggerReadConfResponseData readConfData)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (readConfData == null)
            {
                throw new ArgumentNullException("readConfData");
            }

            Data = data;
            ReadConfData = readConfData;
        }

        #endregion


        #region DataMembers

        [DataMember]
        public byte[] Data { get; private set; }

        [DataMember]
        public MultiloggerReadConfResponseData ReadConfData { get; private set; }

        #endregion

    }
}
