/*
 * Builds a Xamarin.Forms page that lists summary items under a header, with an error label and a
 * busy indicator as alternatives to the list. SetContent, called from the constructor, fills the
 * CollectionView and ErrorLabel fields through Assign. The explicit interface members hand those
 * views and BusyIndicator to the ScreenStateManager.
 */
using CustomerApi.Shared.DTO.ActiveScriptList;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList
{
    public class ActiveScriptListHomePage : SelrefenDetailPage<ActiveScriptListHomeViewModel>,
        IScreenStateView<System.Collections.Generic.List<CustomerAslSummaryItemDTO>>
    {
        /// <summary>
        /// Set by Assign in SetContent. The screen state interface exposes it as MainContent.
        /// </summary>
        public CollectionView CollectionView;
        public Label ErrorLabel;

        protected override bool ExpectedPresentationIsTabbedHint => true;

        /// <summary>
        /// Explicit implementations keep these mappings visible only through the interface, so
        /// callers of the page itself do not see them.
        /// </summary>
        View IScreenStateView<System.Collections.Generic.List<CustomerAslSummaryItemDTO>>.MainContent =>
            CollectionView;

        View IScreenStateView<System.Collections.Generic.List<CustomerAslSummaryItemDTO>>.ErrorContent => ErrorLabel;

        /// <summary>
        /// BusyIndicator is not declared here, so it comes from the base page.
        /// </summary>
        ActivityIndicator IScreenStateView<System.Collections.Generic.List<CustomerAslSummaryItemDTO>>.LoadingContent =>
            BusyIndicator;

        public ScreenStateManager<System.Collections.Generic.List<CustomerAslSummaryItemDTO>> ScreenStateManager
        {
            get; set;
        }

        public ActiveScriptListHomePage(ActiveScriptListHomeViewModel viewModel, IStyles styles) : base(viewModel,
            styles)
        {
            // The manager gets this page as its view source, the view model, and the base page's
            // Disposables.
            ScreenStateManager =
                new ScreenStateManager<System.Collections.Generic.List<CustomerAslSummaryItemDTO>>(this, viewModel,
                    Disposables);
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.MoreWithoutMy, "My Script List (MySL)");
            SetContent();
        }

        private void SetContent()
        {
            // Both children go into the same Grid cell, so the error label and the list overlap.
            var layout = new Grid();
            layout.Children.Add(FormHelpers
                .ErrorLabel("retrieve your MySL summary").Assign(out ErrorLabel));

            // Rows come from the SummaryItems binding on the view model. Each templated cell is
            // padded and sends taps to SummaryItemTappedCommand through the native touch effect.
            layout.Children.Add(new CollectionView
            {
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    ItemSpacing = 5,
                },
                Header = new StackLayout
                {
                    Children =
                    {
                        new AslHomeHeaderView(Styles)
                        {
                            IsVisible = true
                        },
                        new Label
                        {
                            Text = "Profiles",
                            FontSize = 16,
                            FontFamily = "Bold"
                        }.Margin(new Thickness(20, 0, 20, 0)),
                    }
                },
                ItemTemplate = new DataTemplate(() => new ContentView
                {
                    Content = new AslSummaryItemCell(Styles)
                        .WithNativeTouchEffect(ViewModel.SummaryItemTappedCommand),
                }.Padding(20, 5)),
            }.Bind(ItemsView.ItemsSourceProperty,
                nameof(ViewModel.SummaryItems)).Assign(out CollectionView));
            Content = layout;
        }

        public async System.Threading.Tasks.Task OnData(System.Collections.Generic.List<CustomerAslSummaryItemDTO> data)
        {

        }

    }
}
