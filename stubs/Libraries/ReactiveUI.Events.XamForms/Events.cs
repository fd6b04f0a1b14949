// Stand-in for ReactiveUI.Events.XamForms (not served): `Events()` on a CollectionView gives its
// events as observables (Scrolled, as the app calls). Like the real package, the extension lives in
// the Xamarin.Forms namespace; ReactiveUI.Events.XamForms.Extensions is imported by the app but
// nothing in it is used.
using System;
using System.Reactive.Linq;

namespace Xamarin.Forms
{
    public static class EventExtensions
    {
        public static RxCollectionViewEvents Events(this CollectionView item) => new RxCollectionViewEvents(item);
    }

    /// <summary>The events of one CollectionView as observables; each subscription adds a handler.</summary>
    public class RxCollectionViewEvents
    {
        private readonly CollectionView _data;

        public RxCollectionViewEvents(CollectionView data) => _data = data;

        public IObservable<ItemsViewScrolledEventArgs> Scrolled =>
            Observable.FromEvent<EventHandler<ItemsViewScrolledEventArgs>, ItemsViewScrolledEventArgs>(
                emit => (_, e) => emit(e),
                handler => _data.Scrolled += handler,
                handler => _data.Scrolled -= handler);
    }
}

namespace ReactiveUI.Events.XamForms.Extensions
{
    /// <summary>Keeps this imported namespace in existence; nothing in it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
