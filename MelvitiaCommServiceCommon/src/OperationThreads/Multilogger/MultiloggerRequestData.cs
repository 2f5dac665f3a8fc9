/*
 * Common base for Multilogger request payloads, with no members of its own. Its KnownType list
 * lets a data contract serializer accept each listed subclass wherever MultiloggerRequestData is
 * declared. A new request type therefore has to be added here or registered in some other way.
 */
using System.Runtime.Serialization;
using Melvitia.Types;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    [KnownType(typeof(MultiloggerReadConfRequestData))]
    [KnownType(typeof(MultiloggerKeepEditConfFromPcModeRequestData))]
    [KnownType(typeof(MultiloggerWriteToRtcRequestData))]
    [KnownType(typeof(MultiloggerClearCounterAndMinMaxValuesRequestData))]
    [KnownType(typeof(MultiloggerDeactAlarmsRequestData))]
    [KnownType(typeof(MultiloggerReadMinMaxTimeMarksRequestData))]
    [KnownType(typeof(MultiloggerSetSupplyRegistersRequestData))]
    [KnownType(typeof(MultiloggerReadEEPROMDigiSondRequestData))]
    [KnownType(typeof(MultiloggerWriteEEPROMDigiSondRequestData))]
    public class MultiloggerRequestData : OpRequestData
    {

    }
}
