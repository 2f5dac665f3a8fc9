namespace Melvitia.Types
{
    /// <summary>
    /// The PC program that writes a record.
    /// </summary>
    public enum ProgramID : ushort
    {
        Unknown = 0,
        CommService = 1,
    }
}
