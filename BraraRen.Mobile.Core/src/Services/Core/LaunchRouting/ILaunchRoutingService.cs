namespace BraraRen.Mobile.Core.Services.Core.LaunchRouting;

using System;
using System.Reactive;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting.Models;
using BraraRen.DTO.AppVersion;
using BraraRen.DTO.Navigation;
using Xamarin.Forms.PlatformConfiguration;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog;

/// <summary>
/// Describes a service which determines where to route a shopper.
/// </summary>
public interface ILaunchRoutingService
{
    /// <summary>
    /// Determines where the shopper should go next.
    /// </summary>
    /// <param name="context">The launch context information.</param>
    /// <returns>The destination.</returns>
    Task<LaunchDestination> DetermineLaunchDestination(LaunchContext context = null);

    /// <summary>
    /// This method provides a mechanism for the server to indicate where the user should go on launch or at some other time.
    /// This method handles null, so feel free to just pass along navigation params when there is a navigation request...
    /// </summary>
    /// <param name="request">The navigation request.</param>
    /// <param name="mustBeLoggedIn">Whether the user must be logged in for the request to apply.</param>
    void SetLaunchRoutingRequest(NavigationRequestDTO request, bool mustBeLoggedIn = true);

    /// <summary>
    /// Determines where the app should go (to root) on startup.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>The launch destination.</returns>
    LaunchDestination DetermineLaunchDestinationSync(LaunchContext context);

    /// <summary>
    /// Gets whether the app has previously launched.
    /// </summary>
    /// <value>If already launched (twice)</value>
    bool AlreadyLaunched { get; set; }

    /// <summary>
    /// Gets whether the app has pending routing to perform (adhoc nav)
    /// </summary>
    bool RouteExecutionPending { get; }

    /// <summary>
    /// Records a mandatory update status so that launch routing can send the user to update.
    /// </summary>
    Task SetMandatoryUpdate(AppVersionStatusSummaryDTO status);

    /// <summary>
    /// Signals that a period of inactivity has been detected.
    /// </summary>
    IObservable<Unit> InactivityDetected { get; }

    /// <summary>
    /// Resets the inactivity timer.
    /// </summary>
    void ResetInactivityTimer();
}
