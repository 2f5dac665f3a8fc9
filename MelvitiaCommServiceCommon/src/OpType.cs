/*
 * Operation kinds passed to ICommServiceWcf.StartOp and StartOpForMultiClientOps. Members take
 * implicit values in declaration order, from Ping = 0 through Login = 25, so inserting or
 * reordering a member renumbers every member after it.
 */
namespace Melvitia.CommService.Common
{
    /// <summary>
    /// Enumerates operations between client and commservice.
    /// </summary>
    public enum OpType
    {
        Ping,
        ReadDataMemory,
        ReadConfigration,
        ReadCurrentMeasuredData,
        KeepEditConfFromPcMode,
        WriteConfiguration,
        ReadFromRTC,
        WriteToRTC,
        ClearCounterMinMaxEtc,
        DeactAlarms,
        ReadCurrentDevStates,
        EraseWholeDataMemory,
        ReadMinMaxTimeMarks,
        SetSupplyRegisters,
        EnterServiceMode,
        Reset,
        ReadEEPROMDigiSond,
        WriteEEPROMDigiSond,
        SetBatteryExchanged,
        AutodetectPing,
        ControlDevice,
        ServiceRead,
        ServiceWrite,
        UpgradeFW,
        ReadRawData,
        Login
    }
}
