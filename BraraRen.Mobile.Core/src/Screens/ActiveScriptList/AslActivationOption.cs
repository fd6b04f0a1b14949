/*
 * Abstract base for selectable activation options; subclasses give the title, and IsSelected
 * notifies bindings when it changes.
 */
using ReactiveUI;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

public abstract record AslActivationOption : ReactiveRecord
{
    private bool _isSelected;

    public abstract string Title { get; }

    public bool IsSelected
    {
        get => _isSelected;
        set => this.RaiseAndSetIfChanged(ref _isSelected, value);
    }
}
