/*
 * Lets only the latest caller keep running. Each Enter cancels the token handed to the previous
 * caller and returns a linked token, plus a disposable that disposes the source and clears it if
 * it is still current.
 */
using System;
using System.Threading;
using SystemAsync;

namespace WelneLio.Common
{
    public class CooperativeExclusiveBlock
    {
        private CancellationTokenSource _old = null;
        private object _sync = new object();

        public (CancellationToken ct, IDisposable disposable) Enter(CancellationToken ct)
        {
            var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            lock (_sync)
            {
                _old?.Cancel();
                _old = cts;
            }
            return (cts.Token, new ActionDisposable(() =>
            {
                lock (_sync)
                {
                    cts.Dispose();
                    if (cts == _old) _old = null;
                }
            }));
        }
    }
}
