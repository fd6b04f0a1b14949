/*
 * Lays out the three checkout steps in one grid row, with empty spacer cells around them, and
 * fills in each step's glyph up to a given stage.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicData;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class CheckoutSequenceBreadcrumbView : Grid
    {
        public CheckoutSequenceBreadcrumbView()
        {
            BackgroundColor = global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.BackgroundColour;
            Padding = new Thickness(0, 4);
            // The half-star end columns give the outer gaps half the width of the full-star gaps
            // between steps, so the three steps sit evenly spaced and centred.
            ColumnDefinitions = Columns.Define(
                new GridLength(0.5, GridUnitType.Star),
                GridLength.Auto,
                GridLength.Star,
                GridLength.Auto,
                GridLength.Star,
                GridLength.Auto,
                new GridLength(0.5, GridUnitType.Star));
            Children.AddRange(
                new BoxView().Column(0),
                new CheckoutSequenceBreadCrumb("Confirm").Center().Column(1),
                new BoxView().Column(2),
                new CheckoutSequenceBreadCrumb("Receive").Center().Column(3),
                new BoxView().Column(4),
                new CheckoutSequenceBreadCrumb("Pay").Center().Column(5),
                new BoxView().Column(6)
            );
            this.FillExpandHorizontal();
        }

        public CheckoutSequenceBreadcrumbView SetStage(CheckoutStage stage)
        {
            var index = (int) stage;
            // Breadcrumbs come back in the order they were added, so list position matches the
            // stage's integer value; for a stage value of 1, indices 0 and 1 turn solid and index
            // 2 stays regular.
            var views = Children.OfType<CheckoutSequenceBreadCrumb>().ToList();
            for (var i = 0; i < views.Count; i++)
            {
                views[i].FormattedText.Spans[0].FontFamily = i <= index ? "fa6-solid" : "fa6-regular";
            }

            return this;
        }
    }
}
