/*
 * Draws the always-visible header row of a prescription card. The row has three columns: a small
 * badge showing SuppliesRemaining, the medication name with its indicator icons, and a chevron.
 * The chevron text is not bound to this view's data. Instead it follows the IsExpanded state of
 * the nearest enclosing Expander, so the header expects to be hosted as an Expander header, as
 * AdditionalScriptView does.
 */
using System.Runtime.CompilerServices;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

public class AdditionalScriptHeaderView : ReactiveContentView<PrescriptionWrapper>
{
    public Label RepeatsCountLabel;

    public AdditionalScriptHeaderView()
    {
        SetContent();
    }

    private void SetContent()
    {
        // The Auto/Star/Auto columns keep the badge and chevron at their natural width and give
        // the middle column all remaining space for the name.
        Content = new Grid
        {
            Padding = new Thickness(15, 12),
            ColumnDefinitions = Columns.Define(Auto, Star, Auto),
            ColumnSpacing = 14,
            Children =
            {
                new Frame
                {
                    // Size(42) below makes this rounded sky-blue badge a 42-unit square, and Top()
                    // pins it to the top of the row.
                    BackgroundColor = NewColours.SkyBlue,
                    CornerRadius = 6,
                    Content = new StackLayout
                        {
                            Spacing = 0,
                            Children =
                            {
                                new Label
                                    {
                                        // Bound to SuppliesRemaining. LineHeight 0 and
                                        // TranslationY 2 pull the number down toward the bottom of
                                        // the badge.
                                        TextColor = Styles.Instance.AppColours.Primary,
                                        LineHeight = 0,
                                        CharacterSpacing = 0,
                                        TranslationY = 2,
                                    }
                                    .Font("Bold", 18)
                                    .Bottom()
                                    .CenterHorizontal()
                                    .TextCenter()
                                    .Bind(nameof(PrescriptionWrapper.SuppliesRemaining)),
                                new Label
                                    {
                                        TextColor = Styles.Instance.AppColours.Primary,
                                        TranslationY = -4,

                                    }
                                    .Font("Semibold", 10)
                                    .Center()
                                    .TextCenter()
                            }
                        }
                        .Center()
                }.Size(42)
                    .Column(0)
                    .Top(),
                new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        new Label()
                            .Font("Semibold", 16)
                            .Bind(nameof(PrescriptionWrapper.DisplayName)),
                        ScriptGroupUiHelpers.ScriptIndicatorsView()
                            .Margins(0, 0, 0, 4)
                            .Row(2)
                            .Column(1, 2)
                    }
                }.Column(1),
                new Label
                {
                    Text = "chevron-down",
                    TextColor = NewColours.Slate.MultiplyAlpha(0.5)
                }
                    .Column(2)
                    .Font("fa6-solid", 18)
                    .Margins(0, 0, 4, 0)
                    .CenterVertical()
                    .Bind(nameof(Expander.IsExpanded),
                        convert: (bool x) => x ? "chevron-up" : "chevron-down",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor,
                            typeof(Expander), 1))
            }
        };
    }
}
