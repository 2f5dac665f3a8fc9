/*
 * A Multilogger request to read time marks, where Behaviour chooses min or max. The constructor
 * requires a value, and the public setter allows it to be changed later.
 */
namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    using System.Runtime.Serialization;

    [DataContract]
    public class MultiloggerReadMinMaxTimeMarksRequestData : MultiloggerRequestData
    {
        public MultiloggerReadMinMaxTimeMarksRequestData(ReadMinMaxTimeMarkBehaviourEnum behaviour)
        {
            this.Behaviour = behaviour;
        }
        /// <summary>
        /// Read Min or Max
        /// </summary>
        [DataMember]
        public ReadMinMaxTimeMarkBehaviourEnum Behaviour { get; set; }
    }
}
