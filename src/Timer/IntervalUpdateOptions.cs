namespace WelneLio.Timer
{
    /// <summary>
    /// Returned by an update; null goes on, Finished ends the updates.
    /// </summary>
    public sealed class IntervalUpdateOptions
    {
        public static readonly IntervalUpdateOptions Finished = new IntervalUpdateOptions();

        private IntervalUpdateOptions()
        {
        }
    }
}
