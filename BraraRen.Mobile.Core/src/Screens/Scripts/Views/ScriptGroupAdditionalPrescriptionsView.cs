/*
 * Renders a white card with a header, a 1-unit divider and a "View all" button. When a
 * ScriptGroupViewModel becomes the binding context, the header's count label gets the group's
 * remaining supplies across all chains minus those of the group's current prescription. The button
 * is input transparent, so taps pass through to whatever hosts the card.
 */
using System.Linq;
using BraraRen.Mobile.Core.Helper;
using BraraRen.Mobile.Core.Localisation;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

public class ScriptGroupAdditionalPrescriptionsView : ReactiveContentView<ScriptGroupViewModel>
{
    /// <summary>
    /// Assigned while Content is built in the constructor, then dereferenced with ! when the
    /// binding context changes.
    /// </summary>
    private ScriptGroupAdditionalPrescriptionsHeaderView? HeaderView;

    public ScriptGroupAdditionalPrescriptionsView ()
    {
        SetContent();
    }

    private void SetContent()
    {
        // Three auto rows: header in row 0 with a 15-unit margin, a divider at 10% slate alpha in
        // row 1, and the button in row 2.
        Content = new Frame()
        {
            CornerRadius = 8,
            BackgroundColor = Color.White,
            Content = new Grid()
                {
                    RowSpacing = 0,
                }
                .RowDefinitions(Rows.Define(GridLength.Auto, GridLength.Auto, GridLength.Auto))
                .Children(
                    new ScriptGroupAdditionalPrescriptionsHeaderView()
                        .Assign(out HeaderView)
                        .Margin(15),
                    new BoxView
                        {
                            BackgroundColor = NewColours.Slate.MultiplyAlpha(0.1),
                        }
                        .Height(1)
                        .Row(1),
                    new Button
                        {
                            Text = LocalisationHelper.Get(LocalisationResources.ViewAll),
                            BackgroundColor = Color.Transparent,
                            InputTransparent = true,
                            TextColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Accent,
                        }
                        .Font("Bold", size: 14)
                        .Row(2)
                )
        };
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // A null or different context leaves the previous count text unchanged.
        if (BindingContext is not ScriptGroupViewModel vm)
        {
            return;
        }

        var totalSupplies = vm.ScriptGroup.Chains.Sum(x => x.Current.SuppliesRemaining);
        var repeatsCount = vm.ScriptGroup.Current.SuppliesRemaining;

        // Example: chains with 2, 3 and 1 supplies remaining total 6. With 2 on the current
        // prescription, the result is 4. "N0" formats with no decimals and culture group
        // separators, so 1234 shows as "1,234" in English cultures.
        var supplies = totalSupplies - repeatsCount;

        HeaderView!.RepeatsCountLabel!.Text = supplies.ToString("N0");
    }
}
