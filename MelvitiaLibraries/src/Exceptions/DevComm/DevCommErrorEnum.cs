namespace Melvitia.Exceptions.DevComm
{
    /// <summary>
    /// Kinds of device-communication failure. Values travel by name; no code casts them.
    /// </summary>
    public enum DevCommErrorEnum
    {
        // Physical layer
        FailOpen,
        FailClose,

        // RSLogger and XPortFlash protocols
        Error_PacketBuild,
        Error_Unexpected_Response,
        Error_Timeout_During_Receive,
        Error_ChecksumValidation,

        // Beltevo protocols with packet numbers
        UnexpectedResponse,
        PacketBuildingFailed,
        ReadTimeoutDuringPacket,
        GetDataLengthFailed,
        UnexpectedPacketNumber,
        UnexpectedSender,
        ReadTimeoutDuringSearchForFrameDetect,
        TimeoutSearchFrameDetect,
        GeneralTimeoutSearchFrameDetect,
        PacketParseFailed,
        CobsDecodeFoundFrameDetect,
        CobsDecodeUnknownError,
        CrcMissmatch,
        CobsEncodingFailed,

        // Commeter, FlashMonitor and MspBootloader protocols
        UnableToBuildPacket,
        CantReadPacket,
        PacketCantBeRecognized,
        InvalidPacketCheckSum,

        /// <summary>
        /// The device answered with its error reply; the code is in DevCommException.DeviceErrorResponseCode.
        /// </summary>
        DeviceErrorResponse,

        // Decoded device data
        UndefinedMSCRecordPointer,

        // ULogger operations
        WrongU0056MBMasterLogger,
        ULogger_Login_RequiredProtocol,
        ULogger_Login_LoginFailed,
        ULogger_Login_NotSupportedProtocol,
        ULogger_Operation_BeltevoSetupActive,
        ULogger_Operation_GasFreelyActive,
        ULogger_Operation_CancelBeltevoSetupNotSucceeded,
        ULogger_Operation_CancelGasFreelyNotSucceeded,
    }
}
