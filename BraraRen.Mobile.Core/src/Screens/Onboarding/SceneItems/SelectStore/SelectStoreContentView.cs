/*
 * Builds a store-finder screen: a search box, a "use my location" button, a suburb suggestion list
 * and a store result list that share one grid cell, and a loading spinner. The constructor builds
 * the view tree first and then wires reactive subscriptions, which read and animate the controls
 * captured during construction. The view model's SearchText, SearchFocus, CurrentSuburbs and
 * CurrentStores decide which panel is shown: a blank focus shows suburbs and a chosen focus shows
 * stores. Every subscription is disposed with the view model's Disposables, and the focus-reset
 * behaviour differs between Android and other platforms.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.StoreLookup;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Selectable;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SelectStore.Models;
using BraraRen.Mobile.Core.Screens.StoreLookup.Views;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SelectStore
{
    /// <summary>
    /// The view model drives visibility and animation here; the layout itself has no static show or
    /// hide rules beyond the initial opacity and visibility values.
    /// </summary>
    public class SelectStoreContentView : BaseContentView<SelectStoreContentViewModel>
    {
        /// <summary>
        /// Protected, unlike the other control fields, so derived views can reach the root grid
        /// after construction.
        /// </summary>
        protected Grid MainGrid;
        private FormEntry SearchEntry;
        private Frame SuburbResultsView;
        private Label NoSuburbResultsView;
        private CollectionView StoresResultsView;
        private Label NoStoresEmptyView;
        private ShadowView<Frame> UseLocationFrame;
        private ActivityIndicator LoadingIndicator;
        private CollectionView SuburbsCollectionView;
        /// <summary>
        /// Builds the inner content of each store card, and is used only when _useCustomCell is
        /// true.
        /// </summary>
        private readonly Func<View> _storeResultCellContentFactory;
        private readonly bool _useCustomCell;
        private Label ShowMoreLabel;

        public SelectStoreContentView(
            SelectStoreContentViewModel viewModel,
            IStyles styles,
            Func<View> storeResultCellContentFactory = null,
            bool useCustomCell = false) : base(viewModel, styles)
        {
            // Both fields are stored before SetContent runs, because the store item template
            // captures them.
            _storeResultCellContentFactory = storeResultCellContentFactory;
            _useCustomCell = useCustomCell;
            // SetContent must run before SetBindings: WhenAnyValue emits the current value on
            // subscribe, so the handlers run at once against fields that SetContent assigns.
            SetContent();
            SetBindings();
        }

        private void SetContent()
        {
            // Row 0 holds the search entry and row 1 the location button and spinner. Row 2 takes
            // the remaining height and stacks the suburb frame and the store list in the same
            // cell, so only one should be visible or opaque at a time.
            Grid mainGrid = new Grid
            {
                Padding = 20,
                RowDefinitions = Rows.Define(
                    GridLength.Auto,
                    GridLength.Auto,
                    GridLength.Star
                    )
            }
            .Children(
                new FormEntry(
                        "Search by postcode or suburb",
                        "Postcode / Suburb",
                        false
                    )
                    {
                        Clearable = true,
                        Entry =
                        {
                            ReturnType = ReturnType.Done
                        }
                    }
                    .Bind(FormEntry.TextProperty, nameof(ViewModel.SearchText))
                    .FillExpandHorizontal()
                    .Assign(out SearchEntry),

                new Frame
                    {
                        CornerRadius = 8,
                        Padding = new Thickness(16, 6),
                        Content = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 10
                        }
                        .Children(
                            new Label
                                {
                                    Text = "\uF3C5\uFE01",
                                    FontSize = 14,
                                    TextColor = Styles.AppColours.Accent,
                                    FontFamily = "fa6-regular",
                                    TranslationY = -1
                                }
                                .Center()
                                .Right(),
                            new Label
                                {
                                    FontSize = 14,
                                    TextColor = Styles.AppColours.Accent,
                                    FontFamily = "Semibold",
                                    Text = "Use my location"
                                }
                            )
                    }
                    .Center()
                    .InShadow(out Frame _)
                    .Assign(out UseLocationFrame)
                    .BindTapGesture(nameof(ViewModel.UseLocationCommand))
                    .Margins(0, 4, 0, 10)
                    .Row(1),

                new Frame
                    {
                        Opacity = 0,
                        Padding = new Thickness(0, 0),
                        Content = new CollectionView
                            {
                                VerticalScrollBarVisibility =
                                    ScrollBarVisibility.Always,
                                ItemTemplate = new DataTemplate(() =>
                                    new Label
                                        {
                                            Padding = new Thickness(20, 10),
                                            FontSize = 16
                                        }
                                        .Bind(nameof(SuburbDTO.Display))
                                        .WithNativeTouchEffect(async (Label x) =>
                                            await ViewModel.OnSuburbSelected(
                                                (SuburbDTO)x.BindingContext
                                            )
                                        )
                                ),
                                EmptyView = new Label
                                    {
                                        FontSize = 16
                                    }
                                    .Padding(new Thickness(20, 20))
                                    .Center()
                                    .TextCenter()
                                    .Top()
                                    .TextTop()
                                    .Assign(out NoSuburbResultsView)
                            }
                            .Height(130)
                            .Bind(
                                ItemsView.ItemsSourceProperty,
                                nameof(ViewModel.CurrentSuburbs)
                            )
                            .Assign(out SuburbsCollectionView)
                    }
                    .Row(2)
                    .Assign(out SuburbResultsView),

                new CollectionView
                    {
                        Opacity = 0,
                        IsVisible = false,
                        ItemsLayout = new LinearItemsLayout(
                            ItemsLayoutOrientation.Vertical
                        )
                        {
                            ItemSpacing = 10
                        },
                        VerticalScrollBarVisibility =
                            ScrollBarVisibility.Always,
                        ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                        ItemTemplate = new DataTemplate(() =>
                        {
                            // The template runs once per realized item, so each card gets its own
                            // content view.
                            Frame card = new Frame();

                            // Custom content is used only when the flag is true and a factory was
                            // supplied; if either is missing, the default option view is used.
                            card.Content = _useCustomCell && _storeResultCellContentFactory != null ?
                                _storeResultCellContentFactory() :
                                new StoreLookupForOrderStoreOptionView();

                            // The tap handler expects each store item to be a
                            // Selectable<StoreStubDTO> and passes only its wrapped Item to the
                            // view model.
                            return card.WithNativeTouchEffect(async (Frame x) =>
                                await ViewModel.OnStoreSelected(
                                    ((Selectable<StoreStubDTO>)x.BindingContext).Item
                                )
                            );
                        }),
                        EmptyView = new Label
                            {
                                FontSize = 16
                            }
                            .Center()
                            .TextCenter()
                            .Top()
                            .TextTop()
                            .Assign(out NoStoresEmptyView),
                        Header = new Grid().Children(
                            new Label
                                {
                                    Text = "Pharmacies close to you",
                                    FontSize = 14,
                                    TextColor = Styles.AppColours.Accent,
                                    FontFamily = "Semibold"
                                }
                                .Bind<Label, List<Selectable<StoreStubDTO>>, bool>(
                                    VisualElement.IsVisibleProperty,
                                    nameof(ViewModel.CurrentStores),
                                    convert: maybeStores => maybeStores != null && maybeStores.Any()
                                )
                            )
                            .Padding(
                                0,
                                Device.RuntimePlatform == Device.Android
                                    ? 0
                                    : 12
                            ),
                        Footer = new Label
                            {
                                Text = "Show more",
                                FontSize = 12,
                                TextDecorations = TextDecorations.Underline
                            }
                            .Right()
                            .CenterVertical()
                            .TextCenterVertical()
                            .Bind(
                                VisualElement.IsVisibleProperty,
                                nameof(ViewModel.ShowShowMore)
                            )
                            .BindTapGesture(nameof(ViewModel.ShowMoreCommand))
                            .Assign(out ShowMoreLabel)
                            .Margins(20, 0, 0, 0)
                            .Height(80)
                    }
                    .Margins(0, 0, 0, -20)
                    .Row(2)
                    .Bind(
                        ItemsView.ItemsSourceProperty,
                        nameof(ViewModel.CurrentStores),
                        BindingMode.OneWay
                    )
                    .Bind(
                        View.MarginProperty,
                        nameof(SelectStoreContentViewModel.SearchFocus),
                        BindingMode.OneWay,
                        convert: (SearchFocus focus) =>
                            focus?.Description == ViewModel.CurrentLocation
                               ? new Thickness(0, 0, 0, -40)
                               : new Thickness(0, 0, 0, -20)
                    )
                    .Assign(out StoresResultsView),

                new ActivityIndicator
                    {
                        IsRunning = true,
                        TranslationY = 50
                    }
                    .Top()
                    .CenterHorizontal()
                    .Assign(out LoadingIndicator)
                    .Row(1)
            )
            .Assign(out MainGrid);

            // The opacity and visibility values set above start both result panels hidden until
            // the subscriptions reveal one.
            Content = mainGrid;

            // ContinueWith runs off the UI thread, so focusing is marshalled back to the main
            // thread; the short delay lets the entry be attached first. The returned task is not
            // awaited.
            Task.Delay(TimeSpan.FromSeconds(0.05))
                .ContinueWith((_) => Device.InvokeOnMainThreadAsync(
                    () => SearchEntry.Entry.Focus()
                ));
        }

        /// <summary>
        /// Each pipeline below reacts to view-model properties; panel fades use 250 ms so they
        /// match across subscriptions.
        /// </summary>
        public void SetBindings()
        {
            // The suburb panel fades in only while the search text is non-blank and no search
            // focus is chosen. For example, text "Rich" with a null focus gives 1, and the same
            // text with a focus set gives 0.
            this
                .WhenAnyValue(
                    x => x.ViewModel.SearchText,
                    x => x.ViewModel.SearchFocus
                )
                .Select((x) => !string.IsNullOrWhiteSpace(x.Item1) && x.Item2 == null)
                .Subscribe(
                    (x) => SuburbResultsView.FadeTo(x ? 1 : 0, 250)
                )
                .DisposeWith(ViewModel.Disposables);

            // A null list counts as "not empty", so the no-results message shows only for a list
            // that is present but has zero items.
            this
                .WhenAnyValue(
                    x => x.ViewModel.CurrentSuburbs
                )
                .Select((x) => x != null && !x.Any())
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(
                    (x) =>
                    {
                        // The text is updated only when showing, so on fade-out the previous
                        // message stays visible until the opacity reaches 0.
                        if (x)
                        {
                            NoSuburbResultsView.Text = $"No results for '{ViewModel.SearchText}'";
                        }

                        NoSuburbResultsView.FadeTo(x ? 1 : 0, 250);
                    }
                )
                .DisposeWith(ViewModel.Disposables);

            // The swap runs only while search text is present. A non-null focus means a suburb was
            // chosen, so stores appear and suburbs leave; a null focus reverses that.
            this
                .WhenAnyValue(
                    x => x.ViewModel.SearchFocus
                )
                .Where((_) => !string.IsNullOrWhiteSpace(ViewModel.SearchText))
                .Select((x) => x != null)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(
                    async (x) =>
                    {
                        // Exactly one of the two panels appears and the other disappears, because
                        // the same flag picks them in opposite ways.
                        View appearing = x ? StoresResultsView : SuburbResultsView;
                        View disappearing = !x ? StoresResultsView : SuburbResultsView;

                        // The outgoing panel is faded, hidden and reset to opacity 0 before the
                        // other appears. Because both share one grid cell, the hidden panel then
                        // takes no taps, and a later fade-in starts from 0.
                        await disappearing.FadeTo(0, 250);
                        disappearing.IsVisible = false;
                        disappearing.Opacity = 0;

                        appearing.IsVisible = true;
                        await appearing.FadeTo(1, 250);
                    }
                )
                .DisposeWith(ViewModel.Disposables);

            // As with suburbs, only a non-null empty store list shows the message; a null list
            // fades it out.
            this
                .WhenAnyValue(
                    x => x.ViewModel.CurrentStores
                )
                .Select((x) => x != null && !x.Any())
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(
                    (x) =>
                    {
                        if (x)
                        {
                            // The message is built from the current search focus description at
                            // the moment the empty list arrives.
                            NoStoresEmptyView.Text = $"No stores found within 50km of {ViewModel.SearchFocus.Description}";
                        }

                        NoStoresEmptyView.FadeTo(x ? 1 : 0, 250);
                    }
                )
                .DisposeWith(ViewModel.Disposables);

            // On platforms other than Android, focusing the entry resets selection and focus,
            // which sends the panels back toward suggestions through the SearchFocus subscription.
            if (!ViewModel.IsAndroid)
            {
                SearchEntry.Entry.Focused += (sender, args) =>
                {
                    ViewModel.SelectedStore = null;
                    ViewModel.SelectedSuburb = null;
                    ViewModel.SearchFocus = null;
                    ViewModel.ShowAllStores = false;

                    // When the entry holds the "Current Location" label, focusing clears the text.
                    // Otherwise the stashed query is restored, so returning to the box brings back
                    // the last typed search instead of a chosen suburb's label.
                    if (SearchEntry.Text == "Current Location")
                    {
                        ViewModel.SearchText = null;
                    }
                    else
                    {
                        ViewModel.SearchText = ViewModel.StashedQuery;
                    }
                };
            }
            else
            {
                // On Android the reset is triggered by the text becoming blank rather than by
                // focus. The Where reads ViewModel.SearchText at emission time instead of the
                // emitted value.
                this
                    .WhenAnyValue(
                        x => x.ViewModel.SearchText
                    )
                    .Where((_) => string.IsNullOrWhiteSpace(ViewModel.SearchText))
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(
                        async (x) =>
                        {
                            ViewModel.SelectedStore = null;
                            ViewModel.SelectedSuburb = null;
                            ViewModel.SearchFocus = null;
                            ViewModel.ShowAllStores = false;
                            // Visibility and opacity are set directly, with no fade, so the suburb
                            // panel appears at once and the store list is removed from the shared
                            // cell.
                            StoresResultsView.IsVisible = false;
                            SuburbResultsView.IsVisible = true;
                            SuburbResultsView.Opacity = 1;
                        }
                    )
                    .DisposeWith(ViewModel.Disposables);
            }

            // The flag is true when the chosen focus is the current location, and then the
            // location button collapses. Any other focus, including null, expands it.
            this
                .WhenAnyValue(
                    x => x.ViewModel.SearchFocus
                )
                .Select((x) => x?.Description == ViewModel.CurrentLocation)
                .Subscribe(
                    async (x) =>
                    {
                        // When collapsing, the button fades out and the list slides up 20 before
                        // the height shrinks. When expanding, the height grows first and the fade
                        // and slide back follow, so the button never shows at full opacity in a
                        // squeezed space.
                        if (x)
                        {
                            await Task.WhenAll(
                                UseLocationFrame.FadeTo(x ? 0 : 1, 100),
                                StoresResultsView.TranslateTo(0, -20, 250)
                            );
                        }

                        // The height change animates for 333 ms only while the store list is
                        // visible and more than half opaque; otherwise the duration is 0 and the
                        // change happens at once. For example, if the list is hidden, the change
                        // is instant.
                        uint animationDuration = StoresResultsView.IsVisible && StoresResultsView.Opacity > 0.5 ? 333u : 0u;

                        // Passes -40 to collapse or 40 to expand, with the duration and easing
                        // chosen above.
                        await UseLocationFrame.HeightRequestTo(x ? -40 : 40, animationDuration, Easing.CubicOut);

                        if (!x)
                        {
                            await Task.WhenAll(
                                UseLocationFrame.FadeTo(x ? 0 : 1, 100),
                                StoresResultsView.TranslateTo(0, 0, 250)
                            );
                        }
                    }
                )
                .DisposeWith(ViewModel.Disposables);

            // Busy is true while any of the three commands runs. The 0.1 s throttle emits only
            // after the state has held that long, and DistinctUntilChanged drops repeats. For
            // example, a search that starts and ends within 50 ms emits false again, which is
            // suppressed, so the spinner does not flicker.
            ViewModel
                .WhenAnyObservable(
                    x => x.UseLocationCommand.IsExecuting,
                    x => x.SearchSuburbsCommand.IsExecuting,
                    x => x.SearchStoresCommand.IsExecuting,
                    (l, s, ss) => l || s || ss
                )
                .Throttle(TimeSpan.FromSeconds(0.1))
                .DistinctUntilChanged()
                .Subscribe(
                    (x) => Task.WhenAll(
                        LoadingIndicator.FadeTo(x ? 1 : 0, 50),
                        SuburbsCollectionView.FadeTo(x ? 0.6 : 1, 50)
                    )
                )
                .DisposeWith(ViewModel.Disposables);
        }
    }
}
