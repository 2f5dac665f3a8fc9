using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.MspBootloader
{
    /// <summary>
    /// slouží k popisu/komunikaci požadavku MspBootloader
    /// </summary>
    #region class MspBootloaderRequestData

    [DataContract]
    [KnownType(typeof(MspBootloaderUpgradeFWRequestData))]
    public class MspBootloaderRequestData : OpRequestData
    {
    }
    #endregion

}
