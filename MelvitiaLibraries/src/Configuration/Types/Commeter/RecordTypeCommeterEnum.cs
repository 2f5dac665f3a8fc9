namespace Melvitia.Configuration.Types.Commeter
{
    /// <summary>
    /// How a Commeter records.
    /// </summary>
    public enum RecordTypeCommeterEnum
    {
        Cyclic,
        UntilFull,
    }
}
