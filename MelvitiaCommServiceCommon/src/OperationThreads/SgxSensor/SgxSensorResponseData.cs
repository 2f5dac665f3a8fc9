using System.Runtime.Serialization;
using Melvitia.Types;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Common.OperationThreads.SgxSensor
{
    /// <summary>
    /// slouží k popisu/komunikaci odpovědi na požadavek SgxSensor
    /// </summary>

    #region class SgxSensorResponseData

    [DataContract]
    [KnownType(typeof(SgxSensorPingResponseData))]
    [KnownType(typeof(SgxSensorReadConfResponseData))]
    public class SgxSensorResponseData : OpResponseData
    {
    
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        public SgxSensorResponseData()
        {
            
        }
        #endregion

    }

    #endregion


}
