/*
 * Lays out a single measurement row bound to a MeasurementDTO: the date in small regular text on
 * the left and the value with its unit in semibold on the right.
 */
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.DTO.HealthProgram.Measurement;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Measurements
{
    public class MeasurementCell : ReactiveContentView<MeasurementDTO>
    {
        public MeasurementCell()
        {
            // The labels carry no column settings, so they share one grid cell and are kept apart
            // only by left and right alignment.
            Content = new Grid
            {
                Padding = new Thickness(16, 8),
                BackgroundColor = Color.White,
                Children =
                {
                    new Label { TranslationY = 2 }.Font(
                        family: "Regular",
                        size: 12)
                        .Left()
                        .CenterVertical()
                        .Bind(Label.TextProperty, nameof(MeasurementDTO.ForDate),
                            convert: (object x) => (x is NodaTime.LocalDate d) ?  
                                d.ToString("d MMM yy", null).Replace(".", "")
                                : "")
                        .TextCenterVertical(),

                    new Label().Font(
                        family: "Semibold",
                        size: 16)
                        .Right()
                        .CenterVertical()
                        .Bind(
                        Label.TextProperty,
                        ".",
                        convert: (object x) => (x is MeasurementDTO m) ? $"{m.Value} {m.UnitForMeasurement()}" : "")
                        .TextCenterVertical()
                }
            };
        }
    }
}
