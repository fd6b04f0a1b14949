using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;

namespace BraraRen.Mobile.Core.Helpers
{
    /// <summary>
    /// One group of a grouped list: its key and how many items it shows.
    /// </summary>
    public interface IGroupedCollection<out TGroupKey>
    {
        TGroupKey Key { get; }

        int Count { get; }
    }

    /// <summary>
    /// A DynamicData group made bindable as one section of a grouped list: the collection holds the
    /// group's items that pass the filter, in the order of the current comparer, and follows later
    /// changes to the group, the filter and the comparer. Count and ExposedItems are the shown
    /// items, not every item of the group. Dispose stops following the group.
    /// </summary>
    public class ObservableGroupedCollection<TGroupKey, TObject, TKey> : ObservableCollectionExtended<TObject>,
                                                                        IGroupedCollection<TGroupKey>,
                                                                        IDisposable
    {
        private readonly IDisposable _subscription;

        /// <summary>
        /// Every item of the group is shown, in the order the group gives them.
        /// </summary>
        public ObservableGroupedCollection(IGroup<TObject, TKey, TGroupKey> group)
            : this(group, Observable.Return<Func<TObject, bool>>(_ => true), null)
        {
        }

        /// <summary>
        /// With a null sort the items keep the order the group gives them.
        /// </summary>
        public ObservableGroupedCollection(IGroup<TObject, TKey, TGroupKey> group,
                                           IObservable<Func<TObject, bool>> filter,
                                           IObservable<IComparer<TObject>> sort)
        {
            Key = group.Key;
            ExposedItems = new ReadOnlyObservableCollection<TObject>(this);

            var filtered = group.Cache.Connect().Filter(filter);

            _subscription = (sort is null
                                 ? filtered.Bind(this)
                                 : filtered.Sort(sort).Bind(this))
                .Subscribe();
        }

        public TGroupKey Key { get; }

        /// <summary>
        /// The shown items, read-only.
        /// </summary>
        public ReadOnlyObservableCollection<TObject> ExposedItems { get; }

        public void Dispose() => _subscription.Dispose();
    }
}
