namespace Melvitia.Types
{
    /// <summary>
    /// Device types; an op is routed by it and device error replies name it.
    /// </summary>
    public enum DevType
    {
        uLogger,
        Multilogger,
        SgxSensor,
        RSLogger,
    }
}
