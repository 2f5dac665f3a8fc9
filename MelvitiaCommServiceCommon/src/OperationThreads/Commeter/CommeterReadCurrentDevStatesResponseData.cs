/*
 * Commeter reply to a current-device-states read, sent to the client as a data contract.
 * CommeterResponseData lists it as a KnownType so it can travel where an OpResponseData is
 * declared.
 */
using System.Runtime.Serialization;
using Melvitia.Configuration.Types.Commeter;


namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    [DataContract]
    public class CommeterReadCurrentDevStatesResponseData : CommeterResponseData
    {
        [DataMember]
        public byte FwVer { get; set; }

        [DataMember]
        public RecordTypeCommeterEnum RecordType { get; set; }

        [DataMember]
        public float MemOccupacy { get; set; }

        [DataMember]
        public int SampleCnt { get; set; }

        [DataMember]
        public CommeterPingResponseData PingResponseData { get; set; }
    }
}
