/*
 * Builds the support screen as a single grouped CollectionView bound to the view model's
 * MenuItems, where each MenuSectionModel is a group and each of its rows renders as a
 * MenuItemCell. A fixed header of labels with contact guidance and service hours scrolls above the
 * list. Group header and footer labels derive their visibility, spacing and text from the
 * section's Title and Footer. An empty title or footer therefore produces a hidden, zero-size
 * label rather than a blank gap.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.More.MenuSupport;
using BraraRen.Mobile.Core.Style;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;

namespace BraraRen.Mobile.Core.Screens.More.Support;

public class MySupportPage : SelrefenDetailPage<MySupportViewModel>
{
    protected override bool ExpectedPresentationIsTabbedHint { get { return true; } }
    protected override bool IncludeBottomPadding { get { return false; } }

    public MySupportPage(MySupportViewModel viewModel, IStyles styles)
        : base(viewModel, styles)
    {
        SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Support");

        // With IsGrouped set, each element of the bound MenuItems list is treated as a group whose
        // own elements are the rows.
        Content = new CollectionView()
        {
            IsGrouped = true,
            Header = new StackLayout
            {
                Padding = new Thickness(20, 15, 20, 20),
                Spacing = 0,
                BackgroundColor = Color.White,
                Children = 
                {
                    new Label
                    {
                        // Each paragraph label carries a 16-unit bottom margin to separate it from
                        // the next. The hours label uses an explicit CRLF so it always breaks onto
                        // two lines.
                        Text = @"For questions about your order or medications, please contact the pharmacy directly.",
                        FontFamily = "Bold",
                        FontSize = 16
                    }.Margins(0, 0, 0, 16),
                    new Label
                    {
                        Text = @"For questions about your braraRen experience, help with this App or any other query, please contact our Customer Service Team.",
                        FontFamily = "Bold",
                        FontSize = 16
                    }.Margins(0, 0, 0, 16),
                    new Label
                    {
                        Text = @"Customer Service Team",
                        FontFamily = "Semibold",
                        FontSize = 16
                    },
                    new Label
                    {
                        Text = "Monday - Friday\r\n8:30am - 5pm AEST",
                        FontSize = 16
                    }
                }
            },
            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                ItemSpacing = 1
            },
            ItemTemplate = new DataTemplate(() => new MenuItemCell()),

            GroupHeaderTemplate = new DataTemplate(() => new Label
            {
                TextColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyWeb,
                FontSize = 16,
                FontFamily = "Semibold"
            }
            .Bind(
                Label.PaddingProperty, ".",
                convert: (MenuSectionModel x) =>
                {
                    // The "." path hands the converter the whole section, and the null-conditional
                    // check covers a missing binding context. For example, the untitled first
                    // section gets zero padding, and the IsVisible binding below hides its header.
                    if (string.IsNullOrWhiteSpace(x?.Title))
                    {
                        return new Thickness(0);
                    }

                    // A titled section such as LEGAL gets 20 left and right, 30 above and 10
                    // below, which sets it apart from the section before it.
                    return new Thickness(20, 30, 20, 10);
                })
            .Bind(VisualElement.IsVisibleProperty, ".", convert: (MenuSectionModel x) => !string.IsNullOrWhiteSpace(x?.Title))
            .Bind(Label.TextProperty, nameof(MenuSectionModel.Title))),

            GroupFooterTemplate = new DataTemplate(() => (
                new Label
                {
                    FontSize = 12,
                    TextColor = Styles.AppColours.GreyWeb
                }
                .TextCenter()
                .Center()
                .Bind(VisualElement.IsVisibleProperty, nameof(MenuSectionModel.Footer), convert: (string x) => !string.IsNullOrWhiteSpace(x))
                .Bind(View.MarginProperty, nameof(MenuSectionModel.Footer), convert: (string x) => !string.IsNullOrWhiteSpace(x) ? new Thickness(0, 10) : new Thickness(0))
                .Bind(Label.TextProperty, nameof(MenuSectionModel.Footer)))),
        }.Bind(ItemsView.ItemsSourceProperty, nameof(MySupportViewModel.MenuItems));
    }
}
