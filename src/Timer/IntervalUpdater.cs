using System;
using System.Reactive.Concurrency;

namespace WelneLio.Timer
{
    /// <summary>
    /// Calls an update one interval apart until disposed; the next call is scheduled only after the
    /// previous one returns, so two calls never run at once.
    /// </summary>
    public static class IntervalUpdater
    {
        public static IDisposable Start(Action update, TimeSpan interval, ErrorHandlingMethod errorHandling, bool runImmediately)
            => Start(() =>
            {
                update();
                return null;
            }, interval, errorHandling, runImmediately);

        /// <summary>
        /// The updates also end when update returns IntervalUpdateOptions.Finished.
        /// </summary>
        public static IDisposable Start(Func<IntervalUpdateOptions> update, TimeSpan interval, ErrorHandlingMethod errorHandling, bool runImmediately)
        {
            return Scheduler.Default.Schedule(runImmediately ? TimeSpan.Zero : interval, self =>
            {
                IntervalUpdateOptions options = null;
                try
                {
                    options = update();
                }
                catch (Exception) when (errorHandling == ErrorHandlingMethod.Ignore)
                {
                }
                if (options != IntervalUpdateOptions.Finished) self(interval);
            });
        }
    }
}
