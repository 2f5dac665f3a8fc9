using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.MspBootloader
{
    /// <summary>
    /// slouží k popisu/komunikaci odpovědi na požadavek MspBootloader
    /// </summary>

    #region class MspBootloaderResponseData

    [DataContract]
    public class MspBootloaderResponseData : OpResponseData
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        public MspBootloaderResponseData()
        {
         //nic nedělám
        }
        #endregion

    }
    #endregion


}
