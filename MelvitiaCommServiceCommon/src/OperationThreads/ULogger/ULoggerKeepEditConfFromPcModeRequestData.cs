/*
 * Carries a configuration number, a flag and a nested configuration-read request, all publicly
 * settable. Verify is not overridden, so nothing here checks them.
 */
using System.Runtime.Serialization;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    [DataContract]
    public class ULoggerKeepEditConfFromPcModeRequestData : ULoggerRequestData
    {
        #region DataMembers
        /// <summary>
        /// Configuration number that `AT PC MODE` refers to
        /// </summary>
        [DataMember]
        public byte NConf { get; set; }

        [DataMember]
        public bool ReadConfNoMatterNConfEquals { get; set; }

        [DataMember]
        public ULoggerReadConfRequestData readConfRequestData { get; set; }

        #endregion
    }
}
