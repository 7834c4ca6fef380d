using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using WelneLio.Inventories;

namespace WelneLio.ComponentModel
{
    /// <summary>
    /// Detects changes to the order or set of Ids, ignoring collection events that leave the Id
    /// sequence unchanged (for example replacing an item with one of the same Id).
    /// </summary>
    public static class IdentityNotifyChangedExtensions
    {
        /// <summary>
        /// If the sequence of identities in the collection has changed, it raise notification.
        /// </summary>
        public static IObservable<Null> IdentityChanged<T>(this ObservableCollection<T> source)
            where T : IIdentifiable
        {
            // Snapshot taken on subscription, one for each subscriber of the returned sequence.
            return Observable.Defer(() =>
            {
                var prevIds = source.Select(x => x.Id).ToArray();
                return source.CollectionChangedAsObservable()
                    .Where(_ =>
                    {
                        var unchanged = source.Select(x => x.Id).SequenceEqual(prevIds);
                        if (!unchanged) prevIds = source.Select(x => x.Id).ToArray();
                        return !unchanged;
                    })
                    .Select(_ => default(Null));
            });
        }
    }
}
