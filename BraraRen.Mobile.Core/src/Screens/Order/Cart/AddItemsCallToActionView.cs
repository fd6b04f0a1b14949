/*
 * Builds a one-row call-to-action banner for the cart: an icon, a body message and a button across
 * three grid columns on a fixed light green background. The caller supplies the three strings at
 * construction, and the button forwards taps to whatever ICommand is bound to Command at that
 * moment.
 */
using BraraRen.Mobile.Core.Style;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using FocusEventArgs = Xamarin.Forms.FocusEventArgs;
using Xamarin.CommunityToolkit.Markup;
using BraraRen.Mobile.Core.Extensions;
using System.Windows.Input;
using DynamicData;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Cart;

public class AddItemsCallToActionView : Grid
{
    public AddItemsCallToActionView(string imageURI, string body, string buttonText)
    {
        BackgroundColor = Color.FromHex("#DEF5EA");

        // The icon and button columns size to their content, and the middle body column takes the
        // remaining width between them.
        ColumnDefinitions = Columns.Define(Auto, Star, Auto);

        Children.AddRange(new View[]
        {
            new Label
            {
                // imageURI is displayed as text in the fa6-solid font family, so it is drawn as a
                // font glyph rather than loaded as an image.
                Text = imageURI,
                FontFamily = "fa6-solid"
            }
            .TextColor(Styles.Instance.AppColours.Accent)
            .FontSize(15)
            .Top()
            .Margins(0, AppThemeConstants.PaddingDoubleMedium, 4, 0)
            .Column(0),

            new Label
            {
                Text = body,
                TranslationY = -2
            }
            .FontSize(15)
            .Top()
            .Column(1),

            new Xamarin.Forms.Button
            {
                Text = buttonText,
                FontSize = 14
            }
            .SetStyle(SelrefenButtonStyle.Secondary)
            .Height(40)
            .CenterVertical()
            .CenterHorizontal()
            .Padding(AppThemeConstants.PaddingXLarge, 0)
            .WithNativeTouchEffect(() => Command?.Execute(null))
            .Column(2)
        });

        this.Padding(AppThemeConstants.PaddingLarge, AppThemeConstants.PaddingMedium);
    }
   
    /// <summary>
    /// As a bindable property, Command can be set by a binding after construction. The button's
    /// touch handler reads it on every tap, and a null command makes the tap do nothing.
    /// </summary>
    public static BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(AddItemsCallToActionView));

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }
    
    private void OnAddItemsClicked()
    {
        Command?.Execute(null);
    }
}
