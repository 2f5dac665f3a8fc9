using System;
using Melvitia.Types;

namespace Melvitia.Exceptions.DevComm
{
    /// <summary>
    /// Device-communication failure. Instances come from the static factories only; each keeps the
    /// error kind it was created with, and a device error reply also keeps the device's error byte.
    /// </summary>
    public class DevCommException : Exception
    {
        private DevCommException(string message, Exception inner, DevCommErrorEnum error)
            : base(message ?? (inner == null ? error.ToString() : error + ": " + inner.Message), inner)
        {
            ErrorCode = error;
        }

        public DevCommErrorEnum ErrorCode { get; private set; }

        /// <summary>
        /// The error byte of the device's error reply; 0 for other errors.
        /// </summary>
        public byte DeviceErrorResponseCode { get; private set; }

        /// <summary>
        /// The device type that sent the error reply.
        /// </summary>
        public DevType DeviceType { get; private set; }

        public static DevCommException Create(DevCommErrorEnum error)
        {
            return new DevCommException(null, null, error);
        }

        public static DevCommException Create(Exception inner, DevCommErrorEnum error)
        {
            return new DevCommException(null, inner, error);
        }

        public static DevCommException Create(string message, DevCommErrorEnum error)
        {
            return new DevCommException(message, null, error);
        }

        public static DevCommException Create(string message, Exception inner, DevCommErrorEnum error)
        {
            return new DevCommException(message, inner, error);
        }

        public static DevCommException CreateErrorResponse(byte deviceErrorCode, DevType devType)
        {
            return new DevCommException(
                string.Format("Device {0} responded with error code 0x{1:X2}.", devType, deviceErrorCode), null,
                DevCommErrorEnum.DeviceErrorResponse)
            {
                DeviceErrorResponseCode = deviceErrorCode,
                DeviceType = devType
            };
        }
    }
}
