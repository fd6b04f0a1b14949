/*
 * Builds a header row for a prescription. On the left is a small rounded badge showing the number
 * of supplies remaining above a "rpts" caption, and on the right are a caption and the
 * prescription's display name. The layout is declared once in the constructor. The three changing
 * texts come from bindings to PrescriptionWrapper properties rather than from code that updates
 * the labels, so the view keeps no state of its own.
 */
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

public class ScriptGroupCurrentPrescriptionHeaderView : ReactiveContentView<PrescriptionWrapper>
{
    public ScriptGroupCurrentPrescriptionHeaderView()
    {
        SetContent();
    }

    void SetContent()
    {
        // The first column is sized to fit the badge (Auto) and the second takes whatever width is
        // left, so the name column gets the remaining space beside the badge.
        Content = new Grid
        {
            ColumnDefinitions = Columns.Define(GridLength.Auto, GridLength.Star),
            ColumnSpacing = 14,
            Children =
            {
                // Container Frame
                new Frame
                {
                    BackgroundColor = NewColours.SkyBlue,
                    CornerRadius = 6,

                    Content = new StackLayout
                    {
                        Spacing = 0,
                        Children =
                        {
                            new Label
                            {
                                // The count and its caption are nudged toward each other with
                                // opposite TranslationY offsets (2 down here, 4 up on the
                                // caption), so the pair reads as one block inside the 42-unit
                                // square.
                                TextColor = Styles.Instance.AppColours.Primary,
                                LineHeight = 0,
                                CharacterSpacing = 0,
                                TranslationY = 2
                            }
                                .Font("Bold", 18)
                                .Bottom()
                                .CenterHorizontal()
                                .TextCenter()
                                .Bind(
                                    Label.TextProperty,
                                    nameof(PrescriptionWrapper.SuppliesRemaining),

                                    convert: (int? x) =>
                                    {
                                        // A null SuppliesRemaining yields null text, which leaves
                                        // the badge blank rather than showing zero.
                                        if (x == null)
                                        {
                                            return null;
                                        }

                                        // N0 formats with no decimals and the culture's group
                                        // separator, so 1234 becomes "1,234" under an English
                                        // culture.
                                        return x.Value.ToString("N0");
                                    }
                                ),

                            new Label
                            {
                                Text = "rpts",
                                TextColor = Styles.Instance.AppColours.Primary,
                                TranslationY = -4
                            }
                            .Font("Semibold", 10)
                            .Center()
                            .TextCenter(),
                        }
                    }
                    .Center(),
                }.Size(42.0).Top().Column(0),

                new StackLayout
                {
                    Spacing = 0,

                    Children =
                    {
                        new Label
                        {
                            // The caption switches on IsArchiveGroup, and archived groups drop the
                            // word "Current".
                            TextColor = NewColours.Slate,
                        }
                        .Font("Regular", 14)
                        .Bind(Label.TextProperty, nameof(PrescriptionWrapper.IsArchiveGroup), convert: (bool @is) => @is ? "Script" : "Current script"),

                        new Label()
                            .Font("Bold", 16)
                            .Bind(Label.TextProperty, nameof(PrescriptionWrapper.DisplayName)),
                    }
                }
                .Column(1),
            }
        };
    }
}
