/*
 * Holds the two timestamps for a clock write; no checks are added beyond the base request type.
 */
using System;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    public class MultiloggerWriteToRtcRequestData : MultiloggerRequestData
    {
        #region DataMembers
        [DataMember]
        public DateTime DtDevice { get; set; }

        [DataMember]
        public DateTime DtCommService { get; set; }

        #endregion
    }
}
