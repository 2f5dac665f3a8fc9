namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// Control arguments for control device operation.
    /// </summary>
    public enum ULoggerControlDeviceEnum
    {
        /// <summary>
        /// Switch on
        /// </summary>
        SwitchOn,

        /// <summary>
        /// Switch off
        /// </summary>
        SwitchOff,

        /// <summary>
        /// Send test email
        /// </summary>
        SendTestEmail,

        /// <summary>
        /// Init modem
        /// </summary>
        InitModem,

        BeltevoSetupMode_KeepAlive_Start,
        BeltevoSetupMode_Cancel,
        GasFreelyMode_KeepAlive_Start,
        GasFreelyMode_Cancel
    }
}
