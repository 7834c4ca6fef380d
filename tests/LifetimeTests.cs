/*
 * Checks CooperativeExclusiveBlock's one-active-entrant rule, the dummy reachability observer,
 * AttachableBase's first-attach and last-detach hooks, and DisposeOnDetachingBindableBase's
 * interval updates. Each update test attaches a model through IAttachable and registers an update.
 * It then waits, for at most Timeout, on an event or semaphore that the update signals. Finally it
 * uses Settled to check that the count stops growing once the updates end.
 */
using System;
using System.Collections;
using System.Threading;
using GeneratedCommon.Data;
using WelneLio.Common;
using WelneLio.ComponentModel;
using WelneLio.Timer;
using Xunit;

namespace WelneLio.Tests
{
    public class LifetimeTests
    {
        /// <summary>
        /// At 10 ms, Settled's sleep of 20 intervals lasts 200 ms.
        /// </summary>
        private static readonly TimeSpan Interval = TimeSpan.FromMilliseconds(10);
        /// <summary>
        /// Bounds each wait, so a broken update fails the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        [Fact]
        public void EnterCancelsThePreviousEntrant()
        {
            var block = new CooperativeExclusiveBlock();
            // Enter gives a token for the new entrant and a disposable that releases its slot.
            var (first, _) = block.Enter(CancellationToken.None);
            var (second, release) = block.Enter(CancellationToken.None);
            Assert.True(first.IsCancellationRequested);
            Assert.False(second.IsCancellationRequested);

            // A released slot is not cancelled by the next entrant.
            release.Dispose();
            // second has already released its slot, so this entrant has no one to cancel.
            block.Enter(CancellationToken.None);
            Assert.False(second.IsCancellationRequested);

            using var caller = new CancellationTokenSource();
            var (third, _) = block.Enter(caller.Token);
            // The returned token is also cancelled when the caller's own token is cancelled.
            caller.Cancel();
            Assert.True(third.IsCancellationRequested);
        }

        [Fact]
        public void DummyReachabilityNeverEmitsNorCompletes()
        {
            INetworkReachabilityObserver observer = new DummyNetworkReachabilityObserver();
            var events = 0;
            // OnNext, OnError and OnCompleted all add to the same counter, so zero shows that none
            // of them was called.
            using (observer.NetworkReachabilityChanged.Subscribe(_ => events++, _ => events++, () => events++))
            {
                Assert.Equal(0, events);
            }
        }

        private class Counting : AttachableBase
        {
            public int First, Last;
            protected override void OnFirstAttaching() => First++;
            protected override void OnLastDetaching() => Last++;
        }

        [Fact]
        public void HooksRunOnFirstAttachAndLastDetachOnly()
        {
            var model = new Counting();
            IAttachable view = model;
            view.OnAttaching();
            view.OnAttaching();
            view.OnDetaching();
            // The second attach and the first detach leave both counters alone, because one attach
            // is still unmatched.
            Assert.Equal((1, 0), (model.First, model.Last));
            view.OnDetaching();
            Assert.Equal((1, 1), (model.First, model.Last));
            // A detach without a matching attach throws.
            Assert.Throws<InvalidOperationException>(() => view.OnDetaching());
        }

        private class ViewModel : DisposeOnDetachingBindableBase
        {
            public int Count;
            public CancellationToken Token;
            public readonly SemaphoreSlim Updated = new SemaphoreSlim(0);

            protected override void OnFirstAttaching()
            {
                base.OnFirstAttaching();
                // Kept so the test can check, after detaching, that this token was cancelled.
                Token = CancelOnLastDetaching;
                AddIntervalUpdate(() =>
                {
                    // Updates run off the test thread, so the count is incremented atomically, and
                    // each run releases the semaphore once.
                    Interlocked.Increment(ref Count);
                    Updated.Release();
                }, Interval);
            }

            public void Add(IEnumerator enumerator) => AddIntervalUpdate(enumerator, Interval);
            public void Set(Func<IntervalUpdateOptions> update) => SetInterval(update, Interval);
            public void Add(Action update) => AddIntervalUpdate(update, Interval);
        }

        /// <summary>Count after the updates have had many intervals to run.</summary>
        private static int Settled(Func<int> count)
        {
            Thread.Sleep(Interval * 20);
            return count();
        }

        [Fact]
        public void IntervalUpdatesRunWhileAttached()
        {
            var model = new ViewModel();
            IAttachable view = model;
            view.OnAttaching();
            for (var i = 0; i < 3; i++) Assert.True(model.Updated.Wait(Timeout));
            view.OnDetaching();

            Assert.True(model.Token.IsCancellationRequested);
            var stopped = Settled(() => model.Count);
            // Two settled reads give equal counts, which shows that no update ran after detaching.
            Assert.Equal(stopped, Settled(() => model.Count));
        }

        private class Steps : IEnumerator, IDisposable
        {
            public int Moves;
            public readonly ManualResetEventSlim Disposed = new ManualResetEventSlim();
            public object Current => null;
            /// <summary>
            /// MoveNext returns true on moves 1 and 2 and false on move 3, so three calls end the
            /// updates.
            /// </summary>
            public bool MoveNext() => ++Moves < 3;
            public void Reset() { }
            public void Dispose() => Disposed.Set();
        }

        [Fact]
        public void EnumeratorUpdatesEndWhenMoveNextReturnsFalse()
        {
            var model = new ViewModel();
            ((IAttachable)model).OnAttaching();
            var steps = new Steps();
            model.Add(steps);
            // The model is never detached here, so this dispose shows the updates ended on their
            // own once MoveNext returned false.
            Assert.True(steps.Disposed.Wait(Timeout));
            Assert.Equal(3, Settled(() => steps.Moves));
        }

        [Fact]
        public void SetIntervalEndsOnFinished()
        {
            var model = new ViewModel();
            ((IAttachable)model).OnAttaching();
            var calls = 0;
            var finished = new ManualResetEventSlim();
            model.Set(() =>
            {
                // Calls 1 and 2 return null and continue; call 3 returns Finished.
                if (Interlocked.Increment(ref calls) < 3) return null;
                finished.Set();
                return IntervalUpdateOptions.Finished;
            });
            Assert.True(finished.Wait(Timeout));
            // Still 3 after settling, so Finished stopped the updates.
            Assert.Equal(3, Settled(() => calls));
        }

        [Fact]
        public void AThrowingUpdateDoesNotStopTheNext()
        {
            var model = new ViewModel();
            ((IAttachable)model).OnAttaching();
            var calls = 0;
            var again = new ManualResetEventSlim();
            model.Add(() =>
            {
                // Only the first call throws; the event is set by the second call, which runs only
                // if the throw did not end the updates.
                if (Interlocked.Increment(ref calls) == 1) throw new InvalidOperationException();
                again.Set();
            });
            Assert.True(again.Wait(Timeout));
            ((IAttachable)model).OnDetaching();
        }
    }
}
