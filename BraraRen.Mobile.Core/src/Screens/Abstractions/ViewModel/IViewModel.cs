using System.Reactive.Disposables;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using MvvmHelpers.Commands;
using Prism.Navigation;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ViewModel
{
    /// <summary>
    /// What pages and services read of any view model (ViewModelBase, ObservableViewModelBase,
    /// DialogBaseViewModel).
    /// </summary>
    public interface IViewModel
    {
        bool GoBackIsAnimated { get; }
        INavigationService NavigationService { get; }
        AsyncCommand PopCommand { get; }
        AsyncCommand GoBackCommand { get; }

        /// <summary>
        /// Disposed with the view model; pages add their subscriptions here too.
        /// </summary>
        CompositeDisposable Disposables { get; }

        string Title { get; set; }
        bool UserInteractionDisabled { get; set; }
        HeaderRequest HeaderRequest { get; set; }

        /// <summary>
        /// A push notification arrived while this view model's page is on screen; true if it handled
        /// it.
        /// </summary>
        bool OnNotificationReceived(string category, System.Collections.Generic.Dictionary<string, string> data) => false;
    }

    /// <summary>
    /// A page that exposes its view model without its type argument.
    /// </summary>
    public interface IHaveViewModel
    {
        IViewModel ViewModel { get; }
    }

    /// <summary>
    /// BasePage runs FetchCommand each time the page appears again after its first appearance.
    /// </summary>
    public interface IRefreshOnSubsequentAppearances
    {
        ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> FetchCommand { get; }
    }

    /// <summary>
    /// A view model that completes with a result of type T (or the default when cancelled).
    /// </summary>
    public interface IViewModelForResult<T>
    {
    }
}
