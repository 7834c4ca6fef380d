/*
 * Wraps PropertyChanged and CollectionChanged in observables that expose only the event arguments.
 * Each subscription attaches its own handler and removes it when the subscription is disposed.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive.Linq;

namespace WelneLio.ComponentModel
{
    public static class NotifyChangedExtensions
    {
        /// <summary>PropertyChanged event as IObservable</summary>
        public static IObservable<PropertyChangedEventArgs> PropertyChangedAsObservable(this INotifyPropertyChanged x)
        {
            // The first lambda adapts the handler Rx supplies to the event's own delegate type.
            // The sender is dropped by Select, so subscribers see only the arguments.
            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    h => (sender, arg) => h(sender, arg),
                    h => x.PropertyChanged += h,
                    h => x.PropertyChanged -= h)
                .Select(a => a.EventArgs);
        }

        /// <summary>CollectionChanged event as IObservable</summary>
        public static IObservable<NotifyCollectionChangedEventArgs> CollectionChangedAsObservable(this INotifyCollectionChanged x)
        {
            return Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => (sender, arg) => h(sender, arg),
                    h => x.CollectionChanged += h,
                    h => x.CollectionChanged -= h)
                .Select(a => a.EventArgs);
        }
    }
}
