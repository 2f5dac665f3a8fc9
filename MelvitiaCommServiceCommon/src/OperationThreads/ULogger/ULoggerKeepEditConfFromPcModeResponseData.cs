/*
 * Returns a configuration number and, when set, the configuration data read alongside it.
 */
using System;
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    [DataContract]
    public class ULoggerKeepEditConfFromPcModeResponseData : OpChainAncestorResponseData
    {
        [DataMember]
        public Byte NConf { get; set; }

        /// <summary>
        /// Additional data that were read.
        /// </summary>
        [DataMember]
        public ULoggerReadConfResponseData readConfResponseData { get; set; }
    }
}
