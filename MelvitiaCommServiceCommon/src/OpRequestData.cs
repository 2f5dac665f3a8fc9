using System.Runtime.Serialization;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.Commeter;
using Melvitia.CommService.Common.OperationThreads.MspBootloader;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommService.Common.OperationThreads.SgxSensor;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Common.OperationThreads.UnknownDevice;

namespace Melvitia.CommService.Common
{
    /// <summary>
    /// Base of the request data of every operation. Each derived request type must be listed here
    /// or in a listed base, or DataContract serialization rejects it when it is sent as the base type.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CommeterRequestData))]
    [KnownType(typeof(ULoggerRequestData))]
    [KnownType(typeof(MspBootloaderRequestData))]
    [KnownType(typeof(MultiloggerRequestData))]
    [KnownType(typeof(SgxSensorRequestData))]
    [KnownType(typeof(RSLoggerRequestData))]
    [KnownType(typeof(AutodetectPingRequestData))]
    [KnownType(typeof(OpRequestDataWithSecureCommCredentials))]
    [KnownType(typeof(OpChainSuccessorRequestData))]
    [KnownType(typeof(int[]))]
    public class OpRequestData
    {
        /// <summary>
        /// Skips the check that the device answering the start of communication has the serial
        /// number of the DeviceIdent.
        /// </summary>
        [DataMember]
        public bool StartCommSNCheckSkipRequested { get; set; }

        /// <summary>
        /// Throws when the request cannot be carried out.
        /// </summary>
        public virtual void Verify()
        {
        }

        public override string ToString()
        {
            return string.Format("{0}: StartCommSNCheckSkipRequested = {1}{2}", GetType().Name, StartCommSNCheckSkipRequested, System.Environment.NewLine);
        }
    }

    /// <summary>
    /// Request data of an operation on a device that may ask for a login.
    /// </summary>
    [DataContract]
    public class OpRequestDataWithSecureCommCredentials : OpRequestData
    {
        [DataMember]
        public SecureCommCredentials SecureCommCredentials { get; set; }
    }

    /// <summary>
    /// Login to a device: the user name and the password, either in clear text or as its SHA-1
    /// hash.
    /// </summary>
    [DataContract]
    public class SecureCommCredentials
    {
        public enum PasswordTypeEnum
        {
            CleartextPassword,
            Sha1Password,
        }

        [DataMember] public string Username { get; set; }
        [DataMember] public PasswordTypeEnum PasswordType { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public byte[] Sha1Pass { get; set; }
    }

    /// <summary>
    /// Base of the response data of every operation. Each derived response type must be listed here
    /// or in a listed base.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CommeterResponseData))]
    [KnownType(typeof(ULoggerResponseData))]
    [KnownType(typeof(ULoggerReadEEPROMDigiSondResponseData))]
    [KnownType(typeof(MspBootloaderResponseData))]
    [KnownType(typeof(MultiloggerResponseData))]
    [KnownType(typeof(SgxSensorResponseData))]
    [KnownType(typeof(RSLoggerResponseData))]
    [KnownType(typeof(AutodetectPingResponseData))]
    [KnownType(typeof(OpChainAncestorResponseData))]
    public class OpResponseData
    {
    }

    /// <summary>
    /// Marks the response data of a read of the current measured values.
    /// </summary>
    public interface IReadCurrentMeasuredResponseData
    {
    }
}

namespace Melvitia.CommService.Common.OperationThreads
{
    /// <summary>
    /// Request of an operation that takes over from a running ancestor operation (a chain).
    /// </summary>
    [DataContract]
    [KnownType(typeof(ULoggerWriteConfRequestData))]
    [KnownType(typeof(MultiloggerWriteConfRequestData))]
    public class OpChainSuccessorRequestData : OpRequestDataWithSecureCommCredentials
    {
        /// <summary>
        /// Ticket of the ancestor operation.
        /// </summary>
        [DataMember]
        public uint AncestorTicket { get; set; }
    }

    /// <summary>
    /// Response of an operation that a successor operation can take over.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ULoggerKeepEditConfFromPcModeResponseData))]
    [KnownType(typeof(MultiloggerKeepEditConfFromPcModeResponseData))]
    public class OpChainAncestorResponseData : OpResponseData
    {
    }
}
