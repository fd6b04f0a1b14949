/*
 * Lists the saved addresses from the view model's Addresses collection as tappable cards. An empty
 * view and a pinned "Add address" button both run CreateAddressCommand. Tapping a card sends its
 * bound address to EditAddressCommand. A ScreenStateManager is built from the page, the view model
 * and Disposables. The page hands it the collection view, the error label and the busy indicator
 * as the main, error and loading views, through its IScreenStateView implementation.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.Address
{
    public class MyAddressPage : SelrefenDetailPage<MyAddressViewModel>, IScreenStateView<List<CustomerAddressDTO>>
    {
        /// <summary>
        /// These fields are filled by Assign in SetContent. The interface properties below return
        /// them, so they are null until SetContent has run.
        /// </summary>
        public CollectionView CollectionView;
        public BindableScrollableStackLayout NewCollectionView;
        public Label ErrorLabel;

        protected override bool ExpectedPresentationIsTabbedHint => true;

        View IScreenStateView<List<CustomerAddressDTO>>.MainContent => CollectionView;

        View IScreenStateView<List<CustomerAddressDTO>>.ErrorContent => ErrorLabel;

        ActivityIndicator IScreenStateView<List<CustomerAddressDTO>>.LoadingContent => BusyIndicator;

        public ScreenStateManager<List<CustomerAddressDTO>> ScreenStateManager { get; set; }

        public override Color InnerBackgroundColour => Color.White;

        protected override bool IncludeBottomPadding => false;

        public MyAddressPage(MyAddressViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // The manager is created before SetContent assigns CollectionView and ErrorLabel, so
            // it gets the page itself rather than the views.
            ScreenStateManager = new ScreenStateManager<List<CustomerAddressDTO>>(this, viewModel, Disposables);

            SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Addresses");

            SetContent();
        }


        private void SetContent()
        {
            // Row 0 is star-sized. It holds both the error label and the collection view, which
            // overlap because the label is added with no row or column. Row 1 is auto-sized and
            // holds the white bar with the add button, so the button stays visible below the list.
            var grid = new Grid()
            {
                BackgroundColor = Styles.AppColours.BackgroundColour,
                RowSpacing = 0,
                RowDefinitions = Rows.Define(Star, Auto),
                Children =
                {
                    FormHelpers.ErrorLabel("retrieve your saved addresses")
                        .Assign(out ErrorLabel),

                    new CollectionView
                    {
                        ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                        Header = new BoxView().Height(20),
                        EmptyView = new ContentView
                        {
                            Content = new StackLayout
                            {
                                Margin = new Thickness(20),
                                Spacing = 0,
                                Children =
                                {
                                    new Label
                                    {
                                        // The empty view appears only when Addresses has no items.
                                        // Its button runs the same command as the pinned button.
                                        FontSize = 16,
                                        Text = "There are no saved addresses.",
                                    },
                                    new Button
                                    {
                                        Text = "Add address",
                                        BackgroundColor = Color.Transparent,
                                        TextColor = Styles.AppColours.Accent,
                                        HorizontalOptions = LayoutOptions.Start,
                                        Padding = 0,
                                        FontSize = 16,
                                        Command = ViewModel.CreateAddressCommand,
                                    }
                                }

                            }
                        },
                        ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                        {
                            ItemSpacing = 15,
                        },
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // Each item is padded 20 horizontally inside a ContentView. The touch
                            // effect goes on the AddressCell itself, so CellTapped gets the cell
                            // and can read the address from its inherited binding context.
                            // MeasureAllItems lets cards with or without the label and marker take
                            // different heights.
                            return new ContentView
                            {
                                Padding = new Thickness(20, 0),
                                Content = new AddressCell().WithNativeTouchEffect(CellTapped)
                            };
                        }),
                    }.Bind(ItemsView.ItemsSourceProperty,
                        nameof(MyAddressViewModel.Addresses)).Assign(out CollectionView)
                        .Column(0).Row(0),
                    new ContentView
                    {
                        BackgroundColor = Color.White,
                        Content = new Button { 
                            Text = "Add address",
                            Command = ViewModel.CreateAddressCommand
                        }
                        .AsyncWrapped()
                        .Margins(left: 20, right: 20, top: 10, bottom: 10)
                    }.Row(1)
                }
            };

            Content = grid;
        }

        /// <summary>
        /// The address is taken from the tapped cell's BindingContext and pushed through
        /// Observable.Return into EditAddressCommand. ReactiveUI's InvokeCommand skips the call
        /// while the command cannot execute, for example while an earlier edit navigation is still
        /// running.
        /// </summary>
        private Task CellTapped(AddressCell arg)
        {
            return Observable.Return((CustomerAddressDTO)arg.BindingContext)
                .InvokeCommand(ViewModel.EditAddressCommand)
                .AsTask();
        }

        public async Task OnData(List<CustomerAddressDTO> data)
        {
        }
    }
}
