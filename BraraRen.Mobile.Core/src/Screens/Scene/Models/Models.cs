namespace BraraRen.Mobile.Core.Screens.Scene.Models;

using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;

/// <summary>
/// Describes a "mutation" of the user-facing "direction" input of a scene - skip or go back.
/// </summary>
public enum SceneRunnerDirectionInput
{
    /// <summary>
    /// The user wishes to go back to a prior scene item.
    /// </summary>
    GoBack,

    /// <summary>
    /// The user wishes to skip the current scene item (or item that would be shown).
    /// </summary>
    Skip,

    Back = GoBack,
}

/// <summary>
/// Governs the behavior by which the scene tracker selects the item which should be shown on the scene page.
/// </summary>
public enum SceneRunnerMode
{
    /// <summary>
    /// <para>
    /// The runner builds up a set of all remaining (non-skipped) Items, via its <see cref="ISceneItemEligibilityChecker"/>.
    /// The runner will then move forward once the user has completed the current Item.
    /// </para>
    /// <para>
    /// This is the normal scene runner mode for Gen 2 scripts - CGOs and vaccination scripts.
    /// </para>
    /// </summary>
    AheadOfTime,

    /// <summary>
    /// <para>
    /// In this mode, a runner will constantly ask its "next item" evaluator whether there is another item to show,
    /// and if so, it will be added to the bottom of the Item stack as the Runner progresses forward.
    /// In this mode, governed by <see cref="ValuesChangedIndexOfItem" />, the Runner will always be evaluating whether,
    /// having just completed an item, there is another item to be shown (a "just in time" / JIT item - that is, before the next index).
    /// </para>
    /// <para>
    /// This is the normal scene runner mode for "Gen 3" scripts, such as e-prescriptions.
    /// </para>
    /// </summary>
    JustInTime,
}

/// <summary>
/// Describes the possible states that an external proceed button can be in.
/// </summary>
public enum ExternalProceedButtonInterceptOutcome
{
    /// <summary>
    /// Scene Host may proceed to the next step with the proceed button. The intercept has the first opportunity to handle the setup of Button's "next" execution location.
    /// </summary>
    Continue,

    /// <summary>
    /// Scene Host must not proceed - the intercept has handled navigation or new pushes for other scenes, modals, etc. The Proceed button is in "Working" state, and Scene Host should not execute its own "next" behaviors.
    /// </summary>
    StopExecution,
}

/// <summary>
/// Sets the state of a custom button used to proceed.
/// </summary>
public interface IExternalProceedButtonStateController
{
    /// <summary>
    /// Sets the state of a custom SELREFEN Button used to progress a scene.
    /// </summary>
    /// <param name="state">The state to apply.</param>
    void SetState(SelrefenButtonState state);
}

/// <summary>
/// SELREFEN Button styles.
/// </summary>
public enum SelrefenButtonStyle
{
    /// <summary>
    /// Disabled is the first member, so a default or unset style renders as disabled.
    /// </summary>
    Disabled,
    Primary,
    Secondary,
    Destructive,
}
