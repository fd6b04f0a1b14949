using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Screens.Scene.Models;

/// <summary>
///  non-standard behaviour which allows a frame ownert to capture proceed button taps and
///  conditionally respect them as if the button had been pressed
///  eg. Activating a DoubleDimmer
///  eg. notify user before submission they need to perform a tap/pinch zoom/etc before being able to tap the green button
///
///  if done wrong, proceed button could end up unable to be tapped.
///
///  it is recommended that if you intend to intercept taps so that the proceed button does activate based on other factors,
///  that you also implement some disabled indicator to direct the user
///
///  this will behave differently depending on the button style
/// </summary>
public interface IControlExternalProceedButton
{
    /// <summary>
    /// In most cases, this will be the default state which the item view came with
    /// </summary>
    public SelrefenButtonState GetDesiredState();

    /// <summary>
    /// simply a task which will be awaited if they tap a button which is diabled
    /// by external factors
    ///
    /// this is not currently implemented, tapping a disabled button will do nothing
    /// </summary>
    public Task OnDisabledButtonTap()
    {
        // Default does nothing, so implementers that don't override it get no reaction to taps on
        // a disabled button.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Intended to capture taps, eg. show a prompt or check a boolean
    /// </summary>
    public Task<ExternalProceedButtonInterceptOutcome> OnEnabledButtonTap()
    {
        // Default lets the tap through, so implementers that don't override it behave as if
        // nothing were intercepted.
        return Task.FromResult(ExternalProceedButtonInterceptOutcome.Continue);
    }

    // governs how the proceed button was created, when they call
    // these methods we change their appearance
    IExternalProceedButtonStateController ProceedButtonStateController { get; set; }
}
