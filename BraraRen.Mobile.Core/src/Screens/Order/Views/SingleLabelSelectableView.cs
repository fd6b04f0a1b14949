/*
 * Builds a two-column grid row: a bordered Frame spanning both columns sits behind a bound text
 * label and an optional edit-icon label. The constructor enumerates the lazy GetChildren iterator,
 * so the Frame field is set only once construction ends. It is set only when bindFrameToSelected
 * is true and otherwise stays null.
 */
using System.Collections.Generic;
using BraraRen.Mobile.Core.Style;
using Xamarin.Forms;

using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using static Xamarin.CommunityToolkit.Markup.ViewInGridExtensions;
using static Xamarin.CommunityToolkit.Markup.ViewExtensions;
using static Xamarin.CommunityToolkit.Markup.BindableObjectExtensions;
using static Xamarin.CommunityToolkit.Markup.ElementExtensions;
using TextAlignment = Xamarin.Forms.TextAlignment;

namespace BraraRen.Mobile.Core.Screens.Order.Views
{
    public class SingleLabelSelectableView : Grid
    {
        public Frame Frame;

        public SingleLabelSelectableView(string textBindingPath, bool showDisclosure = true, bool bindFrameToSelected = true)
        {
            Padding = 0;
            // The text column takes the remaining width, and the icon column sizes to its content.
            ColumnDefinitions = Columns.Define(GridLength.Star, GridLength.Auto);
            ColumnSpacing = 10;
            foreach (var child in GetChildren(textBindingPath, showDisclosure, bindFrameToSelected))
            {
                Children.Add(child);
            }
        }

        private IEnumerable<View> GetChildren(string textBindingPath, bool showDisclosure, bool bindFrameToSelected)
        {
            // Yielded first so that it sits beneath both labels.
            var frame = new Frame().ColumnSpan(2);
            if (bindFrameToSelected)
            {
                // The Selected path resolves against the BindingContext, not this view's own
                // Selected property. The bound item must therefore expose a bool Selected to
                // switch the border between the accent and card colours.
                frame.Bind(Frame.BorderColorProperty, nameof(Selected), BindingMode.OneWay,
                                     convert: (bool selected) => selected ? Colours.Accent : Colours.CardColour)
                    .Assign(out Frame);
            }
            yield return frame;

            yield return new Label
            {
                    FontSize = 16,
                    FontFamily = "Semibold"
            }
                .Padding(10)
                .Margin(10)
               .Column(0)
               .Bind(Label.TextProperty, textBindingPath);
            // Shows the text edit in the fa6-solid font family, and is hidden when showDisclosure
            // is false.
            yield return new Label
            {
                    FontSize = 16,
                    TextColor = Colours.GreyWeb,
                    Text = "edit",
                    FontFamily = "fa6-solid",
                    IsVisible = showDisclosure
            }
            .Padding(10)
            .Margin(10)
               .Column(1);
        }

        public IAppColourSet Colours => Styles.Instance.AppColours;
        private Color GetFillColour(bool selected) => selected ? Colours.Accent : Colours.CardColour;

        public bool Selected { get; set; }
    }
}
