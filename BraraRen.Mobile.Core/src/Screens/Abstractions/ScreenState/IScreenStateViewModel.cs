namespace BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;

/// <summary>
/// What a ScreenStateManager follows: the fetch state and the data of a screen.
/// </summary>
public interface IScreenStateViewModel<T>
{
    ScreenState State { get; }
    T Data { get; }
}
