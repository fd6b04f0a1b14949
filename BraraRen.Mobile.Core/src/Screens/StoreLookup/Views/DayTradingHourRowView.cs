/*
 * Shows one row of a trading-hours list: the day on the left, a spacer, and the hours on the
 * right. Both labels are filled from a DayTradingHour binding context, and the row for today's
 * weekday is drawn in the accent colour.
 */
using System;
using BraraRen.Mobile.Core.Screens.StoreLookup.Models;
using BraraRen.Mobile.Core.Style;
using NodaTime;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.StoreLookup.Views
{
    public class DayTradingHourRowView : StackLayout
    {
        private Label DayLabel;
        private Label TimesLabel;

        public DayTradingHourRowView()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(new Label
            {
                FontSize = 16,
                LineBreakMode = LineBreakMode.TailTruncation
            }
            .Left()
            .TextLeft()
            .Assign(out DayLabel));

            // An expanding zero-height box takes the spare width, pushing the two labels to
            // opposite edges.
            Children.Add(new BoxView()
            .FillExpand()
            .Height<BoxView>(0));

            Children.Add(new Label
            {
                FontSize = 16,
                LineBreakMode = LineBreakMode.MiddleTruncation
            }
            .Right()
            .TextRight()
            .Margins(bottom: 10)
            .Assign(out TimesLabel));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context leaves the labels unchanged.
            if (BindingContext is DayTradingHour dth)
            {
                // Special days get an asterisk prefix, e.g. "*Monday"; a missing Open shows CLOSED
                // whatever Close holds, otherwise 9:00 and 17:30 give "09:00am - 05:30pm" under an
                // English culture.
                DayLabel.Text = $"{(dth.IsSpecial ? "*" : "")}{dth.DayOfWeek}";
                TimesLabel.Text = dth.Open.HasValue ?
                    $"{dth.Open:hh:mmtt} - {dth.Close:hh:mmtt}".ToLowerInvariant() :
                    "CLOSED";

                // The weekday is taken from the device's local date at the moment the context is
                // bound.
                if (dth.DayOfWeek == LocalDate.FromDateTime(DateTime.Now).DayOfWeek)
                {
                    DayLabel.TextColor = Styles.Instance.AppColours.Accent;
                    TimesLabel.TextColor = Styles.Instance.AppColours.Accent;
                }
            }
        }
    }
}
