using System.Runtime.Serialization;
using Melvitia.Types;

namespace Melvitia.CommService.Common.OperationThreads.SgxSensor
{
    /// <summary>
    /// slouží k popisu/komunikaci požadavku SgxSensor
    /// </summary>
    #region class SgxSensorRequestData

    [DataContract]
    [KnownType(typeof(SgxSensorWriteConfRequestData))]
    public class SgxSensorRequestData : OpRequestData
    {
    }
    #endregion

}
