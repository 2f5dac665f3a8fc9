namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    using System.Runtime.Serialization;

    [DataContract]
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
