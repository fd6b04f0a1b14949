/*
 * Menu item holding a binding path and an ancestor type for a toggle; its IsEnabled tracks
 * Command.
 */
using System;
using System.Reactive.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Screens.More.MenuSupport;

public partial class ToggleMenuItemViewModel : MenuItemModel
{
    [ObservableProperty]
    string _bindTo;

    [ObservableProperty]
    Type _ancestorType;

    public ToggleMenuItemViewModel()
    {
        // Assigning a command enables the entry, and setting Command back to null disables it
        // again.
        this.WhenAnyValue(x => x.Command)
            .Select(x => x is not null)
            .Subscribe(x => IsEnabled = x);
    }
}
