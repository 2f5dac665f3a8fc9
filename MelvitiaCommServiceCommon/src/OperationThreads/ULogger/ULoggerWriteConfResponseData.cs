/*
 * Response to a ULogger configuration write. It carries the data-memory response produced during
 * the same operation. The constructor does not check its argument, so the property may be null.
 */
using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// slouží k popisu/komunikaci odpovědi na požadavek zápisu konfigurace ULogger
    /// </summary>

    #region class ULoggerWriteConfResponse

    [DataContract]
    public class ULoggerWriteConfResponseData : ULoggerResponseData
    {
        [DataMember]
        public ULoggerReadDataMemoryResponseData ReadDataMemoryResponseData { get; private set; }

        #region Constructors

        public ULoggerWriteConfResponseData(ULoggerReadDataMemoryResponseData readDataMemoryResponseData)
        {
            // Stored by reference as given, null included.
            this.ReadDataMemoryResponseData = readDataMemoryResponseData;
        }
        #endregion

    }
    #endregion


}
