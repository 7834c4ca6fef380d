/*
 * Exposes network reachability changes as an observable stream for subscribers.
 */
using System;

namespace WelneLio.Common
{
    public interface INetworkReachabilityObserver
    {
        IObservable<NetworkReachability> NetworkReachabilityChanged { get; }
    }
}
