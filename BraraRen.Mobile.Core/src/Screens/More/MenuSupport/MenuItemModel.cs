/*
 * Base data for a menu entry. Subtitle, Command and IsEnabled raise change notifications; Icon,
 * Title and ShowAllOnly are plain properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Input;

namespace BraraRen.Mobile.Core.Screens.More.MenuSupport;

[ObservableObject]
public partial class MenuItemModel
{
    public string Icon { get; set; }
    public string Title { get; set; }
    public bool ShowAllOnly { get; set; }

    [ObservableProperty]
    string _subtitle;

    [ObservableProperty]
    ICommand _command;

    [ObservableProperty]
    bool _isEnabled;
}
