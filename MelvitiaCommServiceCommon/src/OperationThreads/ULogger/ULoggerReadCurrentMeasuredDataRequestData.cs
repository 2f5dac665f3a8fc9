using System.Runtime.Serialization;



namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci požadavku přečtení naměřených dat ULogger
    /// </summary>

    #region class ULoggerReadCurrentMeasuredDataRequestData


    [DataContract]
    public class ULoggerReadCurrentMeasuredDataRequestData : ULoggerRequestData
    {
        /// <summary>
        /// When true, the reply is expected without the time blocks, and the response's time
        /// indexers will refuse access.
        /// </summary>
        [DataMember]
        public bool BasicVariantRequested { get; set; }

    }
    #endregion
 

}
