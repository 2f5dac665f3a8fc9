/*
 * Pairs a request and a response that both carry a configuration number NConf and a nested
 * read-configuration payload. The request embeds a MultiloggerReadConfRequestData, and the
 * response embeds a MultiloggerReadConfResponseData.
 */
namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class MultiloggerKeepEditConfFromPcModeRequestData : MultiloggerRequestData
    {
        [DataMember]
        public Byte NConf { get; set; }
        [DataMember]
        public Boolean ReadConfNoMatterNConfEquals { get; set; }

        [DataMember]
        public MultiloggerReadConfRequestData readConfRequestData { get; set; }

        public override void Verify()
        {
            base.Verify();
            // Verification is delegated to the nested request, so readConfRequestData and its
            // 256-bit PagesMask must be set before Verify is called.
            readConfRequestData.Verify();
        }
    }

    [DataContract]
    public class MultiloggerKeepEditConfFromPcModeResponseData : OpChainAncestorResponseData
    {
        [DataMember]
        public Byte NConf { get; set; }
        [DataMember]
		public MultiloggerReadConfResponseData readConfResponseData { get; set; }
    }
}
