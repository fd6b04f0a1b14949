/*
 * Menu item with a navigation target, whose IsEnabled follows whether a Command is assigned.
 */
using System;
using System.Reactive.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Screens.More.MenuSupport;

public partial class NavigationMenuItemModel : MenuItemModel
{
    [ObservableProperty]
    string _navigateTo;

    public NavigationMenuItemModel()
    {
        // WhenAnyValue emits the current Command at subscription, so IsEnabled starts false
        // without one.
        this.WhenAnyValue(x => x.Command)
            .Select(x => x is not null)
            .Subscribe(x => IsEnabled = x);
    }
}
