namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    using System.Runtime.Serialization;

    /// <summary>
    /// This type has no DataContract attribute, unlike its siblings, so the DataMember marks here
    /// may be ignored when it is serialized.
    /// </summary>
    public class MultiloggerSetSupplyRegistersRequestData : MultiloggerRequestData
    {
        /// <summary>
        /// Registers for IfStop and LowVoltage detect.
        /// </summary>
        [DataMember]
        public byte Aux0 { get; set; }

        /// <summary>
        /// Spare.
        /// </summary>
        [DataMember]
        public byte Aux1 { get; set; }
    }
}
