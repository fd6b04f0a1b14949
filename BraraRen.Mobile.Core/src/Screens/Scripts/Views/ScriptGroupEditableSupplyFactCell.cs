/*
 * Shows a card titled "Supply left" with a large day count, a unit word and a run-out description,
 * and refreshes it whenever the view model's script SupplyTrackingInfo changes. SetContent builds
 * the layout and stores the three changing labels in fields, and SetBindings then subscribes to
 * the tracking info. Each time it changes, UpdateSupplyTrackingData rewrites the text, font,
 * decoration and colour on those same label instances. Because the labels are reused, any styling
 * changed in one branch has to be set again in the other. The texts written in SetContent are only
 * initial placeholders until the first update.
 */
using System;
using System.Reactive.Linq;
using Humanizer;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Screens.Scripts.ScriptGroupDetail;
using BraraRen.Mobile.Core.Style;
using NodaTime;
using NodaTime.Extensions;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

public class ScriptGroupEditableSupplyFactCell : ReactiveContentView<ScriptGroupDetailViewModel>
{
    //Hack: Bit of a hack to be able to access these from update.
    Label CountLabel;
    Label UnitsLabel;
    Label DescriptionLabel;

    /// <summary>
    /// SetContent must run before SetBindings because the subscription callback writes to the label
    /// fields that SetContent assigns.
    /// </summary>
    public ScriptGroupEditableSupplyFactCell()
    {
        this.SetContent();
        this.SetBindings();
    }

    void SetBindings()
    {
        this.WhenAnyValue(x => x.ViewModel.Script.SupplyTrackingInfo)
            .Subscribe(this.UpdateSupplyTrackingData);
    }

    void UpdateSupplyTrackingData(SupplyTrackingInfo? supplyTrackingInfo)
    {
        // With no tracking info, the card turns into a bold, underlined, accent-coloured "Update"
        // prompt with a "-" count.
        if (supplyTrackingInfo == null)
        {
            this.CountLabel.Text = "-";
            this.UnitsLabel.Text = "";
            this.DescriptionLabel.Text = "Update";
            this.DescriptionLabel.Font("Bold");
            this.DescriptionLabel.TextDecorations = TextDecorations.Underline;
            this.DescriptionLabel.TextColor = Styles.Instance.AppColours.Accent;

            this.CountLabel.TextColor = Styles.Instance.AppColours.GreyBlue;
            return;
        }

        // The remaining quantity is treated as a number of days counted from today's local date.
        // For example, 4 gives a run-out date four days ahead, the text "4 days", an "until" date
        // in lowercased day-and-abbreviated-month form, and orange colouring.
        var today = LocalDate.FromDateTime(DateTime.Now);

        var daysRemaining = supplyTrackingInfo.QuantityRemainingNow();
        var runoutDate = today.PlusDays(daysRemaining);

        this.CountLabel.Text = daysRemaining.ToString("N0");
        this.UnitsLabel.Text = daysRemaining == 1 ? "day" : "days";
        // A negative count puts the run-out date in the past, so the description is left empty. A
        // count of 0 falls through to the "running out today" override below.
        this.DescriptionLabel.Text = runoutDate < today ? "" : $"until {runoutDate.ToString("dd MMM", null).ToLower()}";

        if (runoutDate == today)
        {
            this.DescriptionLabel.Text = $"running out today";
        }

        // Resets the bold, underlined look that the null branch may have applied to this same
        // label.
        this.DescriptionLabel.Font("Regular");
        this.DescriptionLabel.TextDecorations = TextDecorations.None;

        // The arms are checked in order: 3 or fewer (including zero and negatives) is red, 4 or 5
        // is orange, and anything higher gets the accent colour.
        var accentColour = daysRemaining switch
        {
            <= 3             => Styles.Instance.AppColours.SELREFENRed,
            <= 5 and >= 4 => Styles.Instance.AppColours.SELREFENOrange,
            _                => Styles.Instance.AppColours.Accent
        };

        this.CountLabel.TextColor = accentColour;
        this.UnitsLabel.TextColor = accentColour;
    }

    void SetContent()
    {
        this.Content = new Frame
        {
            Padding = 12,
            Content = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto, GridLength.Auto),

                Children =
                {
                    new Label { Text = "Supply left" }
                        .Font("Bold", 12)
                        .Left()
                        .Row(0),

                    new Label { Text = "edit" }
                        .Font("fa6-solid", 12)
                        .Right()
                        .Row(0),

                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 4,

                        Children =
                        {
                            new Label { Text = "3", VerticalTextAlignment = TextAlignment.Center }
                                .Font("Bold", 28)
                                .Left()
                                .Bottom()
                                .Row(1)
                                .Assign(out this.CountLabel),

                            new Label { Text = "days", VerticalTextAlignment = TextAlignment.Center, TranslationY = -5 }
                                .Font("Bold", 16)
                                .Left()
                                .Bottom()
                                .Assign(out this.UnitsLabel),
                        }
                    }.Row(1),

                    new Label { Text = "until 24 feb", VerticalTextAlignment = TextAlignment.Center, TextColor = Color.FromHex("#51738C") }
                        .Font("Regular", 12)
                        .Row(2)
                        .Assign(out this.DescriptionLabel),
                }
            }.FillExpandHorizontal()
        }.FillExpandHorizontal();
    }
}
