namespace Melvitia.CommService.Logic.OperationThreads.Common
{
    /// <summary>
    /// The part of an operation's progress (0..1) that a step reports into.
    /// </summary>
    public class ProgressBounds
    {
        public ProgressBounds()
            : this(0, 1)
        {
        }

        public ProgressBounds(double low, double high)
        {
            Low = low;
            High = high;
        }

        public double Low { get; private set; }
        public double High { get; private set; }

        /// <summary>
        /// The operation's progress when the step has done ratio of its work.
        /// </summary>
        public double Map(double ratio)
        {
            return Low + (High - Low) * ratio;
        }
    }
}
