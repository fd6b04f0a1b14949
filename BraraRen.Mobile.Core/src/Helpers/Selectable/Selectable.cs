using System.Collections.Generic;
using System.Linq;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Helpers.Selectable
{
    /// <summary>
    /// Wraps an item shown in a list with a Selected flag that views bind to.
    /// </summary>
    public class Selectable<T> : ReactiveObject
    {
        private bool _selected;

        public Selectable(T item) => Item = item;

        public T Item { get; }

        public bool Selected
        {
            get => _selected;
            set => this.RaiseAndSetIfChanged(ref _selected, value);
        }
    }

    public static class Selectable
    {
        public static Selectable<T> FromItem<T>(T item) => new Selectable<T>(item);

        /// <summary>
        /// Wraps each item, none selected; a null sequence stays null (the store search shows nothing
        /// before a place is chosen).
        /// </summary>
        public static List<Selectable<T>> FromItems<T>(IEnumerable<T> items) =>
            items?.Select(FromItem).ToList();
    }
}
