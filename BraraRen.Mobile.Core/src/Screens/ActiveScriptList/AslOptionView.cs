/*
 * Grid row for one activation option, with an icon column sized to its content and a title column
 * that fills the rest. The option is the binding context, so toggling IsSelected restyles the icon
 * without rebuilding the view.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

public class AslOptionView : Grid
{
    public AslOptionView(AslActivationOption option)
    {
        BindingContext = option;
        ColumnDefinitions = Columns.Define(GridLength.Auto, GridLength.Star);
        ColumnSpacing = 12;
        
        // All three bindings follow IsSelected: selected shows a solid check-circle in the accent
        // colour, and unselected shows a regular circle in grey.
        Children.Add(
            new Label { FontSize = 20 }
                .CenterVertical()
                .Column(0)
                .Bind(Label.TextColorProperty, nameof(AslActivationOption.IsSelected), convert: (bool x) => x ? Styles.Instance.AppColours.Accent : Styles.Instance.AppColours.GreyWeb)
                .Bind(Label.FontFamilyProperty, nameof(AslActivationOption.IsSelected), convert: (bool x) => x ? "fa6-solid" : "fa6-regular")
                .Bind(Label.TextProperty, nameof(AslActivationOption.IsSelected), convert: (bool x) => x ? "check-circle" : "circle"));

        // The title is converted from markdown once here and is not bound, so later title changes
        // are not shown.
        Children.Add(
            new Label { FormattedText = option.Title.ToFormattedStringFromMarkdownString(16), FontFamily = "Regular" }
                .CenterVertical()
                .Column(1));
    }
}
