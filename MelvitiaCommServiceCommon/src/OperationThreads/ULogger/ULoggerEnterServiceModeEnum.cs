namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// Enter service mode settings.
    /// </summary>
    public enum ULoggerEnterServiceModeEnum
    {
        /// <summary>
        /// Enter in service mode.
        /// </summary>
        ServiceMode,

        /// <summary>
        /// Enter in bootloader service mode which allows to download FW to the device.
        /// </summary>
        MspBootloader,

        /// <summary>
        /// Enter in service mode tunel to GMS modem. Bootloader SCT and pass through unchanged data is used.
        /// </summary>
        ModemTunel,

        ActualValues,
        OperationStatus,
        Refresh
    }
}
