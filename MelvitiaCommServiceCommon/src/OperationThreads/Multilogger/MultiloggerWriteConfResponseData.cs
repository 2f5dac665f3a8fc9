/*
 * Returns the data-memory read that goes with a configuration write. The constructor accepts null
 * without a check, so ReadDataMemoryResponseData may be null.
 */
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    public class MultiloggerWriteConfResponseData : MultiloggerResponseData
    {
        #region CTORS
        public MultiloggerWriteConfResponseData(MultiloggerReadDataMemoryResponseData readDataMemoryResponseData)
        {
            ReadDataMemoryResponseData = readDataMemoryResponseData;
        }
        #endregion

        #region DataMembers
        [DataMember]
        public MultiloggerReadDataMemoryResponseData ReadDataMemoryResponseData { get; private set; }

        #endregion
    }
}
