namespace BraraRen.Mobile.Core.Services.Core.LifecycleActions;

using System.Threading.Tasks;

/// <summary>
/// Describes a life cycle event kind.
/// </summary>
public enum LifecycleEventKind
{
    /// <summary>
    /// Startup.
    /// </summary>
    Startup,

    /// <summary>
    /// Pre-login.
    /// </summary>
    PreLogin,

    /// <summary>
    /// Post-login.
    /// </summary>
    PostLogin,

    /// <summary>
    /// Pre-logout.
    /// </summary>
    PreLogout,

    /// <summary>
    /// Post-logout.
    /// </summary>
    PostLogout,

    /// <summary>
    /// App suspend.
    /// </summary>
    Suspend,

    /// <summary>
    /// App resume.
    /// </summary>
    Resume,
}

/// <summary>
/// Describes a service which can iterate over lifecycle action handlers and execute them at a
/// given moment in the lifecycle.
/// </summary>
public interface ILifecycleActionsService
{
    /// <summary>
    /// Performs the registered actions for a lifecycle event.
    /// </summary>
    /// <param name="lifecycleEvent">The lifecycle event.</param>
    /// <returns>A task.</returns>
    Task PerformActionsForLifecycleEvent(LifecycleEventKind lifecycleEvent);
}
