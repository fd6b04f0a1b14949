/*
 * Shows rewards settings as a grouped, vertically scrolling list bound to the view model's
 * MenuItems. A fixed customer-support block sits above the list as its header. MenuSectionHeader
 * renders each group's heading, and each item is rendered as a MenuItemCell.
 */
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.More.MenuSupport;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Rewards;

public class RewardsSettingsPage : SelrefenDetailPage<RewardsSettingsViewModel>
{
    protected override bool ExpectedPresentationIsTabbedHint => true;

    public RewardsSettingsPage(RewardsSettingsViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Rewards Settings");

        // ItemSpacing of 1 leaves a one-unit gap between rows. The list's binding context is the
        // page's, so MenuItems resolves on the view model.
        Content = new CollectionView
            {
                IsGrouped = true,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    ItemSpacing = 1,
                },
                Header = CustomerSupportHeader(),
                GroupHeaderTemplate = new DataTemplate(MenuSectionHeader),
                ItemTemplate = new DataTemplate(() => new MenuItemCell())
            }
            .Bind(nameof(ViewModel.MenuItems));
    }

    /// <summary>
    /// Each converter receives the whole section through the "." path. A blank or null Title hides
    /// the header and collapses its padding to zero, so untitled groups take no space. A titled
    /// group gets padding of 20 on the sides, 30 above and 10 below.
    /// </summary>
    private static Label MenuSectionHeader() => new Label
        {
            TextColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyWeb,
            FontSize = 16,
            FontFamily = "Semibold"
        }
        .Bind(Label.PaddingProperty, ".", convert: (MenuSectionModel x) =>
        {
            if (string.IsNullOrWhiteSpace(x?.Title))
            {
                return new Thickness(0);
            }

            return new Thickness(20, 30, 20, 10);
        })
        .Bind(IsVisibleProperty, ".", convert: (MenuSectionModel x) => !string.IsNullOrWhiteSpace(x?.Title))
        .Bind(nameof(MenuSectionModel.Title))
        ;

    /// <summary>
    /// Built once with fixed text and no bindings, so the support hours never change with data.
    /// </summary>
    private static StackLayout CustomerSupportHeader()
    {
        var stackLayout = new StackLayout
        {
            Padding = new Thickness(20, 15, 20, 20),
            Spacing = 0
        };

        stackLayout.Children.Add(new Label
        {
            Text = "Customer Support",
            FontFamily = "Semibold",
            FontSize = 16
        }.Margins(0, 0, 0, 4));

        stackLayout.Children.Add(new Label
        {
            FontSize = 16,
            Text = "Our customer team is here to help.",
            LineHeight = 1.1
        });

        stackLayout.Children.Add(new Label
            {
                Text = "Monday - Friday\r\n8:30am - 5pm AEST",
                FontSize = 16,
                LineHeight = 1.1
            }
        );

        return stackLayout;
    }
}
