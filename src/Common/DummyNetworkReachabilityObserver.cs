/*
 * Network reachability source whose change stream never emits or completes; Dispose does nothing.
 */
using System;
using System.Reactive.Linq;

namespace WelneLio.Common
{
    public class DummyNetworkReachabilityObserver : INetworkReachabilityObserver, IDisposable
    {
        public IObservable<NetworkReachability> NetworkReachabilityChanged =>
            Observable.Never<NetworkReachability>();

        public void Dispose()
        {
        }
    }
}
