using System;
using SystemAsync;
using System.Reactive.Disposables;
using System.Threading;
using WelneLio.Timer;

namespace WelneLio.ComponentModel
{
    /// <summary>
    /// Ties timers, subscriptions and a cancellation token to the attachment lifetime; everything
    /// is cancelled and disposed on the last detach.
    /// </summary>
    public class DisposeOnDetachingBindableBase : AttachableBase
    {
        private CompositeDisposable _disposables;
        /// <summary>
        /// Created lazily, and recreated after a detach, because the disposed composite is dropped
        /// in OnLastDetaching.
        /// </summary>
        protected CompositeDisposable Disposables => _disposables ?? (_disposables = new CompositeDisposable());

        private CancellationTokenSource _cancelOnLastDetaching;
        /// <summary>
        /// Reading this before the first attach or after the last detach throws
        /// NullReferenceException, because the source is null then.
        /// </summary>
        protected CancellationToken CancelOnLastDetaching => _cancelOnLastDetaching.Token;

        protected override void OnFirstAttaching()
        {
            base.OnFirstAttaching();

            // A fresh source on each first attach, since the previous one was cancelled and
            // dropped.
            _cancelOnLastDetaching = new CancellationTokenSource();
        }

        protected override void OnLastDetaching()
        {
            base.OnLastDetaching();

            // Cancelling first lets running work observe the token before its timers and
            // subscriptions are disposed.
            _cancelOnLastDetaching?.Cancel();
            _cancelOnLastDetaching = null;

            _disposables?.Dispose();
            _disposables = null;
        }

        /// <summary>
        /// <para>Add regular interval update, it automatically stop on OnLastDetaching call.</para>
        /// <para>There is no need to dispose it manually.</para>
        /// </summary>
        protected void AddIntervalUpdate(Action update, TimeSpan interval)
        {
            var disp = IntervalUpdater.Start(update, interval, ErrorHandlingMethod.Ignore, true);
            Disposables.Add(disp);
        }

        /// <summary>
        /// <para>Add regular interval update, it automatically stop on OnLastDetaching call.</para>
        /// <para>There is no need to dispose it manually.</para>
        /// </summary>
        protected void AddIntervalUpdate(System.Collections.IEnumerator enumerator, TimeSpan interval)
        {
            var disp = IntervalUpdater.Start(() =>
            {
                // Returning null keeps the interval running; the enumerator ends the updates by
                // returning false from MoveNext.
                if (enumerator.MoveNext()) return null;
                (enumerator as IDisposable)?.Dispose();
                return IntervalUpdateOptions.Finished;
            }, interval, ErrorHandlingMethod.Ignore, true);
            Disposables.Add(disp);
        }

        /// <summary>
        /// <para>Add regular interval update, it automatically stop on OnLastDetaching call.</para>
        /// <para>There is no need to dispose it manually.</para>
        /// </summary>
        protected void SetInterval(Func<IntervalUpdateOptions> update, TimeSpan interval)
        {
            var disp = IntervalUpdater.Start(update, interval, ErrorHandlingMethod.Ignore, true);
            Disposables.Add(disp);
        }
    }
}
