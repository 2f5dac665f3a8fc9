namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    /// <summary>
    /// Operation type - Deactivating alarms for Multilogger.
    /// </summary>
    public enum MultiloggerDeactAlarmSwitchEnum
    {
        /// <summary>
        /// Mute buzzer and stop to blink Led diode.
        /// </summary>
        Mute,

        /// <summary>
        /// Erase alarm area in data memory.
        /// </summary>
        EraseAlarmsMem
    }
}
