/*
 * Checks the observable wrappers over change events. PropertyChangedAsObservable and
 * CollectionChangedAsObservable forward events until their subscription is disposed.
 * IdentityChanged emits only when the sequence of item Ids changes, and ToIndexedArray numbers
 * items by their position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GeneratedCommon.Data;
using WelneLio.ComponentModel;
using WelneLio.Inventories;
using Xunit;

namespace WelneLio.Tests
{
    public class ObservableTests
    {
        private class Model : BindableBase
        {
            private string _name;
            public string Name { get => _name; set => SetProperty(ref _name, value); }
        }

        [Fact]
        public void ChangeEventsAreObservedUntilDisposed()
        {
            var model = new Model();
            var names = new List<string>();
            var subscription = model.PropertyChangedAsObservable().Subscribe(e => names.Add(e.PropertyName));
            model.Name = "a";
            // Setting the same value again raises nothing, because SetProperty compares first.
            model.Name = "a";
            subscription.Dispose();
            // This change comes after disposal and is not observed, so only one name is recorded.
            model.Name = "b";
            Assert.Equal(new[] { nameof(Model.Name) }, names);

            var collection = new ObservableCollection<int>();
            var changes = 0;
            var collectionSubscription = collection.CollectionChangedAsObservable().Subscribe(_ => changes++);
            collection.Add(1);
            collectionSubscription.Dispose();
            collection.Add(2);
            Assert.Equal(1, changes);
        }

        private class Item : IIdentifiable, IIndexedContentModel
        {
            public string Id { get; set; }
            public int Index { get; set; }
        }

        [Fact]
        public void IdentityChangedEmitsOnlyWhenTheIdsChange()
        {
            var collection = new ObservableCollection<Item> { new Item { Id = "a" }, new Item { Id = "b" } };
            var emitted = 0;
            using (collection.IdentityChanged().Subscribe(_ => emitted++))
            {
                // The new item has the same Id, so the Ids stay a, b and nothing is emitted.
                collection[0] = new Item { Id = "a" };
                Assert.Equal(0, emitted);
                // The Ids become b, a: the same set in a new order, which counts as a change.
                collection.Move(0, 1);
                Assert.Equal(1, emitted);
                collection.Add(new Item { Id = "c" });
                Assert.Equal(2, emitted);
            }

            // One observable is shared by two subscribers, and a single move reaches each of them
            // exactly once.
            var identityChanged = collection.IdentityChanged();
            var first = 0;
            var second = 0;
            using (identityChanged.Subscribe(_ => first++))
            using (identityChanged.Subscribe(_ => second++))
            {
                collection.Move(0, 2);
                Assert.Equal(1, first);
                Assert.Equal(1, second);
            }
        }

        [Fact]
        public void ToIndexedArraySetsEachIndex()
        {
            // Both items start at 7, and ToIndexedArray overwrites each with its position.
            var items = new[] { new Item { Index = 7 }, new Item { Index = 7 } }.ToIndexedArray();
            Assert.Equal(new[] { 0, 1 }, Array.ConvertAll(items, x => x.Index));
        }
    }
}
