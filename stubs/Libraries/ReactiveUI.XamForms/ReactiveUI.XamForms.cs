// Stand-in for ReactiveUI.XamForms (not served; ReactiveUI 20 dropped it): the Xamarin.Forms base
// classes the app derives from, ReactiveContentView<T> and ReactiveTabbedPage<T>. Each is an
// IViewFor<T> whose ViewModel is a bindable property kept in step with BindingContext both ways, and
// an activation fetcher, registered in Splat's Locator when this assembly loads, makes
// `this.WhenActivated(...)` blocks run while the view's page is showing (Appearing) and disposes
// them when it stops (Disappearing) or the view leaves the page. It also makes RxApp.MainThreadScheduler
// Xamarin.Forms' main thread, as on a phone (netstandard ReactiveUI leaves it on the thread pool).
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Splat;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    /// <summary>A ContentView that is the view for a <typeparamref name="TViewModel"/>.</summary>
    public class ReactiveContentView<TViewModel> : ContentView, IViewFor<TViewModel>
        where TViewModel : class
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel), typeof(TViewModel), typeof(ReactiveContentView<TViewModel>),
            propertyChanged: ViewModelSync.OnViewModelChanged);

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ViewModel = BindingContext as TViewModel;
        }
    }

    /// <summary>A TabbedPage that is the view for a <typeparamref name="TViewModel"/>.</summary>
    public class ReactiveTabbedPage<TViewModel> : TabbedPage, IViewFor<TViewModel>
        where TViewModel : class
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel), typeof(TViewModel), typeof(ReactiveTabbedPage<TViewModel>),
            propertyChanged: ViewModelSync.OnViewModelChanged);

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ViewModel = BindingContext as TViewModel;
        }
    }

    internal static class ViewModelSync
    {
        /// <summary>
        /// A new view model becomes the BindingContext. Clearing the view model (because the context
        /// became an object of another type) leaves that context alone; it clears the context only
        /// when the context was the old view model. An equal context is not set again, so an
        /// inherited context stays inherited.
        /// </summary>
        internal static void OnViewModelChanged(BindableObject view, object oldValue, object newValue)
        {
            if (ReferenceEquals(view.BindingContext, newValue)) return;
            if (newValue != null || ReferenceEquals(view.BindingContext, oldValue))
                view.BindingContext = newValue;
        }
    }

    /// <summary>
    /// Activation for Xamarin.Forms views: a page is active from Appearing to Disappearing; any
    /// other visual element is active while the nearest page among its ancestors is active (so an
    /// element must be in a page's tree, as the platform parents realised list items to their list).
    /// </summary>
    internal sealed class ActivationForViewFetcher : IActivationForViewFetcher
    {
        private static readonly FieldInfo HasAppeared =
            typeof(Page).GetField("_hasAppeared", BindingFlags.Instance | BindingFlags.NonPublic);

        public int GetAffinityForView(Type view) =>
            typeof(VisualElement).IsAssignableFrom(view) ? 10 : 0;

        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            var activation = view switch
            {
                Page page => Showing(page),
                Element element => PageOf(element)
                    .Select(page => page is null ? Observable.Return(false) : Showing(page))
                    .Switch(),
                _ => Observable.Return(false),
            };
            return activation.DistinctUntilChanged();
        }

        /// <summary>The nearest page above the element, now and after each change of a parent.</summary>
        private static IObservable<Page> PageOf(Element element) =>
            ParentOf(element)
                .Select(parent => parent switch
                {
                    null => Observable.Return<Page>(null),
                    Page page => Observable.Return(page),
                    _ => PageOf(parent),
                })
                .Switch();

        private static IObservable<Element> ParentOf(Element element) =>
            Observable.Create<Element>(observer =>
            {
                void OnChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
                {
                    if (e.PropertyName == nameof(Element.Parent)) observer.OnNext(element.Parent);
                }

                element.PropertyChanged += OnChanged;
                observer.OnNext(element.Parent);
                return Disposable.Create(() => element.PropertyChanged -= OnChanged);
            }).DistinctUntilChanged();

        private static IObservable<bool> Showing(Page page) =>
            Observable.Create<bool>(observer =>
            {
                void OnAppearing(object sender, EventArgs e) => observer.OnNext(true);
                void OnDisappearing(object sender, EventArgs e) => observer.OnNext(false);

                page.Appearing += OnAppearing;
                page.Disappearing += OnDisappearing;
                observer.OnNext(HasAppeared?.GetValue(page) is true);
                return Disposable.Create(() =>
                {
                    page.Appearing -= OnAppearing;
                    page.Disappearing -= OnDisappearing;
                });
            });
    }

    internal static class Registration
    {
        /// <summary>Runs when this assembly loads, before any of its views exists.</summary>
        [ModuleInitializer]
        internal static void RegisterActivation()
        {
            Locator.CurrentMutable.Register(() => new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            RxApp.MainThreadScheduler = new MainThreadScheduler();
        }
    }

    /// <summary>
    /// Runs work on Xamarin.Forms' main thread: at once when called there with no delay, else posted
    /// (or after a timer). Before Xamarin.Forms has a platform, the default scheduler runs it.
    /// </summary>
    internal sealed class MainThreadScheduler : LocalScheduler
    {
        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            if (Device.PlatformServices == null) return DefaultScheduler.Instance.Schedule(state, dueTime, action);
            var due = Scheduler.Normalize(dueTime);
            if (due == TimeSpan.Zero && !Device.IsInvokeRequired) return action(this, state);

            var work = new SingleAssignmentDisposable();
            void Run()
            {
                if (!work.IsDisposed) work.Disposable = action(this, state);
            }
            if (due == TimeSpan.Zero) Device.BeginInvokeOnMainThread(Run);
            else Device.StartTimer(due, () => { Run(); return false; });
            return work;
        }
    }
}
