namespace BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;

using System;
using System.Threading.Tasks;

/// <summary>
/// Describes a scene item that can provide the "response" from a completed Item out of a script run.
/// </summary>
public interface ISetSceneItemResponse
{
    /// <summary>
    /// Gets or sets a delegate that sets this item's response value.
    /// </summary>
    Func<object?, Task>? SetResponse { get; set; }
}

/// <summary>
/// Only a getter is declared, so implementers may supply it any way they like. A null factory means
/// the item has no custom response task.
/// </summary>
public interface IHaveCustomResponseTask
{
    /// <summary>
    /// Gets or sets a factory for generating a custom asynchronious response task.
    /// </summary>
    Func<Task<object?>>? CustomResponseTask { get; }
}

/// <summary>
/// Describes a scene item that might do something noteworthy to queue on appearing.
/// </summary>
public interface ISceneItemOnAppearing
{
    /// <summary>
    /// Called when the item comes on screen; the returned task lets the caller await any work
    /// queued there.
    /// </summary>
    Task OnAppearing();
}

/// <summary>
/// Describes a scene item that might do something noteworthy to queue on disappearing.
/// </summary>
public interface ISceneItemOnDisappearing
{
    /// <summary>
    /// Counterpart of OnAppearing, called when the item leaves the screen.
    /// </summary>
    Task OnDisappearing();
}
