using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Homepage.HomepageContent.RewardsSection;

/// <summary>
/// A pill-shaped button that shows whether it is toggled: filled with the accent colour when on,
/// outlined in it when off. Tapping only runs the command; IsToggled is set from outside.
/// </summary>
public class RoundedToggleButton : Button
{
    public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
        nameof(IsToggled), typeof(bool), typeof(RoundedToggleButton), false,
        propertyChanged: (b, _, _) => ((RoundedToggleButton)b).ApplyColours());

    public bool IsToggled
    {
        get => (bool)GetValue(IsToggledProperty);
        set => SetValue(IsToggledProperty, value);
    }

    public RoundedToggleButton()
    {
        CornerRadius = 16;
        HeightRequest = 32;
        FontSize = 13;
        Padding = new Thickness(12, 0);
        ApplyColours();
    }

    private void ApplyColours() => this.SetStyle(IsToggled ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Secondary);
}
