/*
 * Describes which parts of the configuration to read.
 */
using System.Runtime.Serialization;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    [DataContract]
    public class ULoggerReadConfRequestData : ULoggerRequestData
    {
        public ULoggerReadConfRequestData()
        {
            // These defaults apply only when the constructor runs. DataContractSerializer does not
            // call constructors, so deserialized instances take their values from the message.
            // ReadDeviceInfoData starts false.
            ReadFromRtcRequested = true;
            SectionsMask = ULoggerProtocol.MemSectionsEnum.ChannelsSetupAndStandard;
        }

        [DataMember]
        public ULoggerProtocol.MemSectionsEnum SectionsMask { get; set; }


        [DataMember]
        public bool ReadFromRtcRequested { get; set; }

        [DataMember]
        public bool ReadDeviceInfoData { get; set; }
    }
}
