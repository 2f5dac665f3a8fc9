namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// Operation type - Deactivating alarms for USLM and ULM.
    /// </summary>
    public enum ULoggerDeactAlarmSwitchEnum
    {
        /// <summary>
        /// Mute buzzer and stop to blink Led diode.
        /// </summary>
        DeactLedAkustAlarmOut,
       
        /// <summary>
        /// Erase alarm area in data memory.
        /// </summary>
        EraseAlarmsMem,

        /// <summary>
        /// both of them
        /// </summary>
        Both,

        Alarm1,
        Alarm2,
        Alarm3
    }
}
