/*
 * Builds a scrolling page that lists every script in the view model's AllScripts collection, one
 * AdditionalScriptView per item, under a short explanatory label. The header is restyled in the
 * constructor body, which C# runs after the base constructor, so the header controls the base page
 * exposes are styled here.
 */
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Screens.Abstractions;
using BraraRen.Mobile.Core.Screens.Scripts.Views;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.ScriptGroupDetail;

public class ScriptGroupAdditionalScriptsPage : MinimalPrimaryPage<ScriptGroupAdditionalScriptsViewModel>
{
    public ScriptGroupAdditionalScriptsPage(
        ScriptGroupAdditionalScriptsViewModel viewModel,
        IStyles styles
        ) : base(
        viewModel, styles, true)
    {
        HeaderTitle = "Other scripts";
        HeaderTextColour = Styles.AppColours.Primary;
        HeaderBackgroundColour = Styles.AppColours.BackgroundColour;
        // One line with tail truncation makes a long title end in an ellipsis instead of wrapping
        // and growing the header.
        PageNameLabel.MaxLines = 1;
        PageNameLabel.LineBreakMode = LineBreakMode.TailTruncation;
        BackButtonView.IsVisible = true;
        BackButtonView.SetTextColour(styles.AppColours.Primary);
        PageNameLabel.CenterHorizontal().TextCenter();
        // Placing the label in column 0 with a span of 3 lets the centred title run across the
        // header's columns rather than sit in one cell.
        PageNameLabel.Column(0, 3);
        
        Content =
            new ScrollView
            {
                Content =
                    new StackLayout
                    {
                        Children =
                        {
                            new Label
                            {
                                Text = "Here are all your scripts grouped by this medication. If this doesn't look right, speak to your pharmacist."
                            }.TextLeft().Left().Font(family: "Regular", size: 14).Margin(horizontal: 20, vertical: 4),

                            new BindableStackLayout
                            {
                                Padding = 20,
                                Spacing = 16,
                                ItemsTemplate = new DataTemplate(() =>
                                {
                                    // The factory runs once per item, so each script gets its own
                                    // view, and BindableLayout gives that view the item as its
                                    // binding context.
                                    return new AdditionalScriptView();
                                })
                            }.Bind(BindableLayout.ItemsSourceProperty, nameof(ScriptGroupAdditionalScriptsViewModel.AllScripts))
                             .Assign(out BindableStackLayout dataList)
                        }
                    }
            };
    }
}
