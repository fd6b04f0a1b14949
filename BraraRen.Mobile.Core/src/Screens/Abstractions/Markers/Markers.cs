using System;
using System.Threading.Tasks;
using Prism.Navigation;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Markers
{
    /// <summary>
    /// A view model whose page is the target of a back navigation is told so before the pop runs
    /// (CustomNavigationService.GoBackInternal).
    /// </summary>
    public interface IEarlyModalPopListener
    {
        void OnPoppingTo(INavigationParameters parameters);
    }

    /// <summary>
    /// Marks a view model that wants to hear of a modal page closing over it.
    /// </summary>
    public interface IModalPopListener
    {
    }

    /// <summary>
    /// Marks a view model that wants to hear of a modal page opening over it.
    /// </summary>
    public interface IModalPushListener
    {
    }

    /// <summary>
    /// A view (or its view model) that animates itself in and out; the presenting page awaits these.
    /// </summary>
    public interface IAnimateTransitions
    {
        Task AnimateAppearing();

        Task AnimateDisappearing();
    }

    public interface IHaveNavigationService
    {
        INavigationService NavigationService { get; }
    }

    /// <summary>
    /// The view model base sets OnCompletedAction from the navigation parameter of the same name
    /// (NavParameters.AddCompletionAction).
    /// </summary>
    public interface IHaveCompletionAction
    {
        Func<Task> OnCompletedAction { get; set; }
    }

    /// <summary>
    /// Marks a view model that shows a busy state while it works.
    /// </summary>
    public interface IIsBusy
    {
    }
}
