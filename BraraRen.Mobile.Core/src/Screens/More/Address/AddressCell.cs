/*
 * Shows one customer address as a card, with the binding context as the address. An optional label
 * and a "PRIMARY" marker are stacked above each other, next to the formatted description, and a
 * chevron glyph sits in a right-hand column. DynamicData is imported for the AddRange extension
 * used on the grid's child list.
 */
using DynamicData;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.Address
{
    public class AddressCell : GridCardView
    {
        public AddressCell()
            : base(20)
        {
            // The star column gives the address text all the width that is left, and the auto
            // column is only as wide as the chevron glyph.
            Content.ColumnDefinitions = Columns.Define(Star, Auto);
            Content.Children.AddRange(new View[]
            {
                new StackLayout
                {
                    // The marker stack and the description sit side by side. The description binds
                    // to the whole context with ".", so a null context shows an empty string
                    // rather than failing.
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            Children =
                            {
                                new Label
                                {
                                    // The text and the visibility both bind to Label. The
                                    // converter hides the label when it is null, empty or
                                    // whitespace, so a card with no label leaves no blank line
                                    // above the marker.
                                    TextColor = Styles.Instance.AppColours.Primary,
                                    FontSize = 12,
                                    FontFamily = "Semibold",
                                }.Bind(nameof(CustomerAddressDTO.Label))
                                 .Bind(Label.IsVisibleProperty, nameof(CustomerAddressDTO.Label), convert: (string x) => !string.IsNullOrWhiteSpace(x)),
                                new Label
                                {
                                    Text = "PRIMARY",
                                    TextColor = Styles.Instance.AppColours.Accent,
                                    FontSize = 12,
                                    FontFamily = "Semibold",
                                }.Bind(Label.IsVisibleProperty, nameof(CustomerAddressDTO.Primary)),
                            }
                        },
                        new Label
                        {
                            FontSize = 16,
                        }.Bind(".",
                            convert: (CustomerAddressDTO x) => x?.FormattedDescription ?? ""),
                    }
                }.Column(0),
                new Label
                {
                    FontFamily = "fa6-solid",
                    Text = "chevron-right",
                    FontSize = 16,
                }.Right().Column(1)
            });
        }
    }
}
