namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    /// <summary>
    /// Behaviour of operation ReadMinMaxTimeMarks.
    /// </summary>
    public enum ReadMinMaxTimeMarkBehaviourEnum
    {
        /// <summary>
        /// Read only MinTimeStamp and MacTimeStamp marks.
        /// </summary>
        OnlyTimes,

        /// <summary>
        /// Read MinTimeStamp and MacTimeStamp marks and also Min and Max values.
        /// </summary>
        TimesAndMinMaxValues
    }
}
