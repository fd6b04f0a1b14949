/*
 * Displays one measurement summary as a centred stack: a title, the latest value with its unit,
 * the date, and a horizontal trend row made of an icon label and a text label. The constructor
 * builds the layout and exposes the labels as public fields. SetMeasurement fills them from an
 * EarliestAndLatestMeasurementDTO and keeps the DTO in Measurement, so callers can match a view to
 * its data.
 */
using Humanizer;
using BraraRen.DTO.HealthProgram.Measurement;
using BraraRen.Mobile.Core.Extensions;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ProgramDashboard.Views;

public class MeasurementView : ContentView
{
    public Label TitleLabel;
    public Label MeasurementLabel;
    public Label DateLabel;
    public Label TrendKindLabel;
    public Label TrendValueLabel;
    public StackLayout ChangeIndicatorView;

    /// <summary>
    /// Holds the last value passed to SetMeasurement and is null until the first call.
    /// </summary>
    public EarliestAndLatestMeasurementDTO Measurement { get; private set; }

    public MeasurementView()
    {
        Content = new StackLayout
        {
            Spacing = 1,
            Children =
            {
                new Label()
                    .Font(family: "Semibold", size: 11)
                    .Center()
                    .TextCenter()
                    .Assign(out TitleLabel),

                new Label()
                    .Font(family: "Bold", size: 20)
                    .Center()
                    .TextCenter()
                    .Assign(out MeasurementLabel),

                new Label { TextColor =  BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyBlue }
                    .Font(family: "Regular", size: 11)
                    .Center()
                    .TextCenter()
                    .Assign(out DateLabel),

                new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                        {
                            new Label()
                                .Font(family: "fa6-solid", size: 16)
                                .Center()
                                .TextCenter()
                                .Assign(out TrendKindLabel),

                            new Label()
                                .Font(family: "Semibold", size: 16)
                                .Center()
                                .TextCenter()
                                .Assign(out TrendValueLabel),
                        }
                }
                .Margins(bottom: 0, top: 8, left: 0, right: 0)
                .CenterHorizontal()
                .Assign(out ChangeIndicatorView)
            }
        }
            .Center();
    }

    public void SetMeasurement(EarliestAndLatestMeasurementDTO measurements)
    {
        Measurement = measurements;

        // GetTrend may return null; the else branch below handles that by fading out the trend
        // row.
        var trend = measurements.GetTrend();

        this.TitleLabel.Text = measurements.MeasurementKind.Humanize();
        // Shows "-" when there is no latest reading. If the reading has no value, only the number
        // becomes "-", giving e.g. "- kg" when the unit text is "kg". A value of 72.5 gives "72.5
        // kg".
        this.MeasurementLabel.Text = measurements.Latest is { } m ? $"{m.Value?.ToString() ?? "-"} {m.UnitForMeasurement()}" : "-";
        // A null provider formats with the current culture, e.g. "Tue 05 March". Periods, which
        // some cultures put in abbreviated day names, are stripped. The label is empty when there
        // is no latest reading.
        this.DateLabel.Text = measurements.Latest?.ForDate.ToString("ddd dd MMMM", null).Replace(".", "") ?? "";

        if (trend != null)
        {
            var (direction, sentiment, percentage, date, displayText) = trend;

            // Opacity is toggled instead of IsVisible, so the trend row keeps its layout space
            // whether or not a trend exists.
            ChangeIndicatorView.Opacity = 1;

            // Any direction other than Up or Down leaves the icon label empty.
            TrendKindLabel.Text = direction switch
            {
                TrendDirection.Up => "square-arrow-up",
                TrendDirection.Down => "square-arrow-down",
                _ => ""
            };

            TrendValueLabel.Text = displayText;

            // Any sentiment other than Positive or Negative falls back to grey.
            TrendKindLabel.TextColor = sentiment switch
            {
                TrendSentiment.Positive => BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.SELREFENRewardsGreen,
                TrendSentiment.Negative => BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.SELREFENRed,
                _ => BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyWeb,
            };
        }
        else
        {
            ChangeIndicatorView.Opacity = 0;
        }
    }
}
