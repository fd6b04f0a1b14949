namespace BraraRen.Mobile.Core.Services.Core.ApplicationState;

using System.Reactive.Disposables;
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Xamarin.Forms;

/// <summary>
/// Unknown is last, so the default value is Active, not Unknown.
/// </summary>
public enum ApplicationState
{
    /// <summary>
    /// The application is in the foreground and is not suspended.
    /// </summary>
    Active,

    /// <summary>
    /// The application is in the background or suspended.
    /// </summary>
    Inactive,

    /// <summary>
    /// The application state is unknown.
    /// </summary>
    Unknown,
}

/// <summary>
/// Platform queries about the running app and the page currently on screen.
/// </summary>
public interface IApplicationStateService
{
    /// <summary>
    /// Reports whether the app is in the foreground, in the background, or in an unknown state.
    /// </summary>
    ApplicationState GetApplicationState();

    (Page page, IViewModel viewModel) GetCurrentPageAndViewModel();

    /// <summary>
    /// Gets a value indicating whether notifications are enabled.
    /// </summary>
    /// <returns>A value indicating whether notifications are enabled.</returns>
    bool AreNotificationsEnabled();

    /// <summary>
    /// The runtime platform name, for platform-specific branches.
    /// </summary>
    string RuntimePlatform { get; }

    /// <summary>
    /// Clears the badge icon.
    /// </summary>
    void ClearBadge();
}
