/*
 * Builds a bookings screen in code: a white header with two tappable mode labels, a
 * pull-to-refresh list, an error label that shares the list's row, and a footer button for a new
 * booking. The list and its empty-view text are bound to the view model's Bookings and Mode
 * properties. Tapping a mode label animates the labels, slides the footer, fades the list out,
 * switches Mode while the list binding is detached, and then fades the list back in. The
 * constructor must build the content before the bindings read the selector, and it creates the
 * screen state manager last, once every view is in place.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using AiForms.Dialogs;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.More.Bookings.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.Bookings
{
    /// <summary>
    /// Acts as an IScreenStateView, so the ScreenStateManager works through the three explicit
    /// properties below rather than through the public fields.
    /// </summary>
    public class MyBookingsPage : SelrefenDetailPage<MyBookingsViewModel>, IScreenStateView<DTO.Bookings.GetBookingsResponseDTO>
    {
        protected override bool ExpectedPresentationIsTabbedHint => true;
        protected override bool IncludeBottomPadding => false;
        /// <summary>
        /// SetContent fills these fields through Assign, so they stay null until it runs.
        /// SetBindings and ChangeSelectionOnTap dereference them without checks.
        /// </summary>
        public View? ErrorContent;
        public View? HeaderGrid;
        public View? BottomActionView;
        public StackLayout? ModeSelectorBar;

        public CollectionView? ItemsCollectionView;
        public RefreshView? RefreshView;

        /// <summary>
        /// The whole refresh view is reported as main content, not only the collection view inside
        /// it.
        /// </summary>
        View? IScreenStateView<DTO.Bookings.GetBookingsResponseDTO>.MainContent => RefreshView;
        View? IScreenStateView<DTO.Bookings.GetBookingsResponseDTO>.ErrorContent => ErrorContent;
        ActivityIndicator? IScreenStateView<DTO.Bookings.GetBookingsResponseDTO>.LoadingContent => BusyIndicator;

        public ScreenStateManager<DTO.Bookings.GetBookingsResponseDTO> ScreenStateManager { get; set; }

        public MyBookingsPage(MyBookingsViewModel viewModel, IStyles styles)
            : base(viewModel, styles)
        {
            ShouldRemoveBottomPadding = false;
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Bookings");
            // Must run before SetBindings, because WhenAnyValue emits the current Mode on
            // subscription and the handler reads ModeSelectorBar's children at once.
            SetContent();
            SetBindings();
            // Created after SetContent so the interface properties already return the assigned
            // views.
            ScreenStateManager = new ScreenStateManager<DTO.Bookings.GetBookingsResponseDTO>(this, viewModel, Disposables)
            {
                AlwaysShowMainContent = true
            };
        }

        void SetBindings()
        {
            // Every Mode value, the initial one included, is passed on with the first label of the
            // selector. The subscription is disposed with the view model's disposables.
            this.WhenAnyValue(x => x.ViewModel.Mode)
                .Subscribe(x =>
                {
                    ChangeSelectionOnTap(ModeSelectorBar.Children.OfType<Label>().First(), x);
                })
                .DisposeWith(ViewModel.Disposables);
        }

        void SetContent()
        {
            // Three rows: the header and footer size to their content, and the middle row takes
            // the rest. The refresh view and the error label both sit in the middle row and
            // overlap there.
            Content = new Grid
            {
                BackgroundColor = Styles.AppColours.BackgroundColour,
                RowSpacing = 0,
                RowDefinitions = Rows.Define(
                (BookingsPageGridRow.Header, Auto),
                (BookingsPageGridRow.MainContent, Star),
                (BookingsPageGridRow.Footer, Auto)
                ),
                Children =
                {
                    ModeSelectionView()
                        .Row(BookingsPageGridRow.Header).Assign(out HeaderGrid),
                    BookingsView()
                        .Row(BookingsPageGridRow.MainContent).Assign(out RefreshView),
                    ErrorView()
                        .Row(BookingsPageGridRow.MainContent).Assign(out ErrorContent),
                    BottomActionPanel()
                        .Row(BookingsPageGridRow.Footer).Assign(out BottomActionView)
                }
            }.Fill();
        }

        Grid ModeSelectionView()
        {
            // The BoxView fills the header cell and paints a white backdrop behind the vertically
            // centred selector.
            var grid = new Grid
            {
                Children =
                {
                    new BoxView
                    {
                        BackgroundColor = Color.White
                    }.FillExpand(),
                    ModeSelector()
                        .CenterVertical().Assign(out ModeSelectorBar)
                }
            };

            return grid;
        }

        RefreshView BookingsView()
        {
            // Pulling to refresh runs FetchCommand. MeasureAllItems sizes each cell separately,
            // and KeepScrollOffset holds the position when items change. The empty-view text
            // converts Mode to the Active or History message, and any other mode gives an empty
            // string.
            var refresh = new RefreshView
            {
                Command = ViewModel.FetchCommand,
                Content = new CollectionView
                {
                    ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                    ItemTemplate = new BookingCellDataTemplateSelector(ViewModel),
                    ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
                    EmptyView = new Label
                    {
                        FontSize = 14
                    }
                    .Padding(34, 10)
                    .Bind(
                        nameof(MyBookingsViewModel.Mode),
                        convert: (BookingsScreenMode mode) => mode switch
                        {
                            BookingsScreenMode.Active => "You have no upcoming bookings.\r\n\r\nStart a new booking for yourself, or your family, at your local Sunnyvale Dispensary.\r\n\r\nTap on the SMS link from new bookings to see them here.\r\n\r\n",
                            BookingsScreenMode.History => "Bookings that are in the past will appear here.",
                            _ => ""
                        }),
                    Footer = new BoxView().Height(10)
                }.Bind(
                    CollectionView.ItemsSourceProperty,
                    nameof(MyBookingsViewModel.Bookings))
                .Assign(out ItemsCollectionView)
            };

            return refresh;
        }

        Label ErrorView() => FormHelpers.ErrorLabel("retrieve your bookings information").Center();

        /// <summary>
        /// ChangeSelectionOnTap slides this panel down by 200 units in History mode and back to 0
        /// in Active mode.
        /// </summary>
        ContentView BottomActionPanel() =>
            new ContentView
            {
                BackgroundColor = Color.White,
                Content = new Button
                {
                    Text = "Make a new booking",
                    Command = ViewModel.NewBookingCommand
                }
                .AsyncWrapped()
                .Margins(20, 10, 20, 10)
            };


        /// <summary>
        /// A selected option gets the accent colour and an underline; any other option is grey with
        /// no decoration. ChangeSelectionOnTap reapplies these same two styles when the mode
        /// switches.
        /// </summary>
        Label Option(string title, bool selected) => new Label
        {
            Text = title,
            FontSize = 14,
            FontFamily = "Semibold",
            TextColor = selected ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb,
            TextDecorations = selected ? TextDecorations.Underline : TextDecorations.None,
            VerticalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Center
        };

        /// <summary>
        /// "Upcoming" starts as the selected option and maps to Active. Each tap passes its own
        /// label and mode. Child order matters, because SetBindings always takes the first label.
        /// </summary>
        StackLayout ModeSelector() =>
            new StackLayout
            {
                Spacing = 16,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children =
                {
                    Option("Upcoming", true)
                        .Invoke(x => x.TapGesture(gr => gr.Command = new Command(() => ChangeSelectionOnTap(x, BookingsScreenMode.Active)))),
                    Option("History", false)
                        .Invoke(x => x.TapGesture(gr => gr.Command = new Command(() => ChangeSelectionOnTap(x, BookingsScreenMode.History))))
                }
            }.FillExpandHorizontal().Paddings(25, 0, 25, 5);

        async void ChangeSelectionOnTap(Label selected, BookingsScreenMode mode)
        {
            // Tapping the current mode again does nothing, and neither does a call made after Mode
            // already holds the requested value.
            if (ViewModel.Mode == mode) return;

            // Casts the label's parent to the StackLayout built by ModeSelector, so both option
            // labels are found there.
            var labels = ((StackLayout)selected.Parent).Children.OfType<Label>().ToList();
            var deselected = labels.Where(x => x != selected);

            // Not awaited. The footer slides over 333 ms while the label and list animations below
            // run.
            BottomActionView.TranslateTo(0, mode == BookingsScreenMode.History ? 200 : 0, 333, Xamarin.Forms.Easing.CubicOut).FireAndForgetSafeAsync();

            // Continues when the first task finishes: either a deselected label's 350 ms fade to
            // grey or the list's 100 ms fade to 0.025 opacity. That is normally the 100 ms list
            // fade. Inside the loop, selected == label is always false, so deselected labels lose
            // their underline.
            await Task.WhenAny(
                deselected.Select(async label =>
                {
                    var color = selected == label ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb;

                    label.TextDecorations = selected == label ? TextDecorations.Underline : TextDecorations.None;

                    await label.ColorTo(selected.TextColor, color, c => label.TextColor = c, length: 350);
                }).Concat(new[] { ItemsCollectionView.FadeTo(0.025, 100) })
            );


            // Colours and underlines only the tapped label, over 250 ms, without waiting for it.
            Task.WhenAll(labels.Where(x => x == selected).Select(async label =>
            {
                var color = selected == label ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb;

                label.TextDecorations = selected == label ? TextDecorations.Underline : TextDecorations.None;

                await label.ColorTo(selected.TextColor, color, c => label.TextColor = c, length: 250);
            })).FireAndForgetSafeAsync();

            // In Active mode the refresh view spans only the middle row and leaves the footer
            // button visible. In History mode it also spans the footer row, into the space the
            // slid-away button leaves.
            if (mode == BookingsScreenMode.Active)
            {
                RefreshView.Row(BookingsPageGridRow.MainContent, BookingsPageGridRow.MainContent);
            }
            else
            {
                RefreshView.Row(BookingsPageGridRow.MainContent, BookingsPageGridRow.Footer);
            }

            // The binding is removed and the source cleared before Mode changes, so the list is
            // empty while it scrolls back to index 0. Rebinding then loads whatever Bookings holds
            // after the change.
            ItemsCollectionView.RemoveBinding(CollectionView.ItemsSourceProperty);
            ItemsCollectionView.ItemsSource = null;
            ViewModel.Mode = mode;
            ItemsCollectionView.ScrollTo(0);
            ItemsCollectionView.Bind(
                CollectionView.ItemsSourceProperty,
                nameof(MyBookingsViewModel.Bookings));

            // Waits 50 ms before fading the list back to full opacity over 250 ms.
            await Task.Delay(TimeSpan.FromSeconds(0.05));
            ItemsCollectionView.FadeTo(1, 250, Easing.SinOut).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// The list takes its items from the Bookings binding, so the response data needs no
        /// handling here.
        /// </summary>
        public Task OnData(DTO.Bookings.GetBookingsResponseDTO data)
        {
            return Task.CompletedTask;
        }
    }
}
