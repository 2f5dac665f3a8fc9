/*
 * Common base for Multilogger response payloads, with no members of its own. The KnownType
 * attributes register the listed response subclasses, such as the ping and configuration replies.
 * This lets a data contract serializer restore the concrete type when the declared type is
 * MultiloggerResponseData.
 */
using System.Runtime.Serialization;
using Melvitia.CommService.Common.Common;
using Melvitia.StringUtils;
using Melvitia.Types;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    [DataContract]
    [KnownType(typeof(MultiloggerPingResponseData))]
    [KnownType(typeof(MultiloggerReadConfResponseData))]
    [KnownType(typeof(MultiloggerReadCurrentMeasuredDataResponseData))]
    [KnownType(typeof(MultiloggerReadDataMemoryResponseData))]
    [KnownType(typeof(MultiloggerWriteConfResponseData))]
    [KnownType(typeof(MultiloggerReadFromRtcResponseData))]
    [KnownType(typeof(MultiloggerReadCurrentDevStatesResponseData))]
    [KnownType(typeof(MultiloggerReadMinMaxTimeMarksResponseData))]
    [KnownType(typeof(MultiloggerReadEEPROMDigiSondResponseData))]
    public class MultiloggerResponseData : OpResponseData
    {

    }
}
