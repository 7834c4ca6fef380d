using System;
using System.Threading;

namespace SystemAsync
{
    /// <summary>
    /// Runs the given action on the first Dispose only.
    /// </summary>
    public class ActionDisposable : IDisposable
    {
        private Action _action;

        public ActionDisposable(Action action)
        {
            _action = action;
        }

        public void Dispose() => Interlocked.Exchange(ref _action, null)?.Invoke();
    }
}
