using System.Runtime.Serialization;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// Login to a ULogger with the SecureCommCredentials of the request.
    /// </summary>
    [DataContract]
    public class ULoggerLoginRequestData : ULoggerRequestData
    {
    }

    [DataContract]
    public class ULoggerLoginResponseData : ULoggerResponseData
    {
        /// <summary>
        /// The user the device logged in; 255 when it asked for no login.
        /// </summary>
        [DataMember]
        public byte LogUser { get; set; }
    }

    /// <summary>
    /// Erase of one part of the ULogger flash memory.
    /// </summary>
    [DataContract]
    public class ULoggerFlashEraseRequestData : ULoggerRequestData
    {
        public enum ULoggerFlashErasePartEnum
        {
            AllRecords,
            Config,
            Protocol,
            AvgConstant,
            LoggerMemoryInfo,
        }

        [DataMember]
        public ULoggerFlashErasePartEnum Switch { get; set; }
    }
}
