// Stand-in for Xamarin.CommunityToolkit.ObjectModel.Grouping: an observable list of items with a key,
// for grouped lists.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class Grouping<TKey, TItem> : ObservableCollection<TItem>
    {
        public Grouping(TKey key, IEnumerable<TItem> items)
            : base(items)
        {
            Key = key;
        }

        public TKey Key { get; }

        public new IList<TItem> Items => base.Items;
    }
}
