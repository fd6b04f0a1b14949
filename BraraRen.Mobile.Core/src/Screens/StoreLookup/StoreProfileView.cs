/*
 * Builds a store profile screen as a vertical stack of cards: availability, address with
 * directions, phone, trading hours and a map. The constructor first builds every view, capturing
 * the map, its card and the trading-hours container in fields, then subscribes to the view model's
 * Store and TradingHours values. Most text and visibility come from data bindings on Store. The
 * map and trading-hours list are rebuilt in code each time those values change. The subscriptions
 * are added to the view model's Disposables, so they live as long as that collection does.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using CommunityToolkit.Mvvm.Messaging;
using FFImageLoading.Forms;
using BraraRen.DTO.StoreLookup;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Screens.StoreLookup.Models;
using BraraRen.Mobile.Core.Screens.StoreLookup.Views;
using BraraRen.Mobile.Core.Style;
using OneOf;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Map = Xamarin.Forms.Maps.Map;

namespace BraraRen.Mobile.Core.Screens.StoreLookup
{
    /// <summary>
    /// Most child views bind against the shared binding context through string paths such as
    /// "Store.Phone", so renamed view model properties fail quietly at runtime rather than at
    /// compile time.
    /// </summary>
    public class StoreProfileView : BaseContentView<StoreProfileViewModel>
    {
        /// <summary>
        /// Width of the first grid column that holds the icon glyph in each card, so the text in
        /// column 1 lines up from card to card.
        /// </summary>
        const int IconColumnWidth = 25;
        /// <summary>
        /// Set by Assign during SetContent and filled later by SetTradingHours, which swaps its
        /// whole Content on each new TradingHours value.
        /// </summary>
        ContentView TradingHoursGridContainer;
        /// <summary>
        /// The map and its card are captured so the Store subscription can reveal the card and move
        /// the pin without searching the visual tree.
        /// </summary>
        Map Map;
        GridCardView MapCard;

        /// <summary>
        /// SetContent must run before SetBindings: WhenAnyValue emits the current value at once,
        /// and SetTradingHours and the Store handler use fields that only exist after SetContent
        /// has run.
        /// </summary>
        public StoreProfileView(StoreProfileViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            SetContent();
            SetBindings();
        }

        void SetBindings()
        {
            // No ObserveOn here, so SetTradingHours runs on whichever thread raises the
            // TradingHours change, including the first emission during construction.
            this.WhenAnyValue(x => x.ViewModel.TradingHours)
                .Subscribe(SetTradingHours)
                .DisposeWith(ViewModel.Disposables);

            // Null stores are filtered out, so the map card stays hidden at opacity 0 until the
            // first real store arrives. After that it stays visible even if Store later becomes
            // null.
            this.WhenAnyValue(x => x.ViewModel.Store)
                .WhereNotNull()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(
                    async x =>
                    {
                        // IsVisible must be true before the fade, because MapView creates the card
                        // invisible with Opacity 0. FadeTo then animates opacity to 1 over 250 ms.
                        MapCard.IsVisible = true;
                        MapCard.FadeTo(1, 250);

                        // Clearing first means each new Store replaces the old pin instead of
                        // adding to it, leaving at most one pin.
                        Map.Pins.Clear();
                        var pin = new Pin { Label = x.StoreName, Position = new Position(x.Lat, x.Lng) };
                        Map.Pins.Add(pin);
                        // MapSpan takes the centre plus latitude and longitude spans in degrees.
                        // 0.1 degrees of latitude is about 11 km, a view of the area around the
                        // store.
                        Map.MoveToRegion(new MapSpan(pin.Position, 0.1, 0.1));
                        Map.HasScrollEnabled = false;
                    })
                .DisposeWith(ViewModel.Disposables);
        }

        void SetContent()
        {
            // Each child takes its row index from rower: Curr for the first card and Next for each
            // following one. The order of the Children list is therefore the order the cards
            // appear on screen.
            var rower = new Rower();

            var grid = new Grid
            {
                RowSpacing = 15,
                Padding = 20,
                Children =
                {
                    AvailabilityView().Row(rower.Curr()),
                    StoreAddressView().Row(rower.Next()),
                    StorePhoneView().Row(rower.Next()),
                    TradingHoursView().Row(rower.Next()),
                    MapView().Row(rower.Next())
                }
            };
            
            Content = grid.AutoStackRows().Top();
        }

        /// <summary>
        /// Built hidden and transparent. The Store subscription reveals it and supplies the pin, so
        /// no empty map is shown while the store loads.
        /// </summary>
        GridCardView MapView()
        {
            return new GridCardView(20)
            {
                Opacity = 0,
                IsVisible = false,
                Content =
                {
                    Padding = 0,
                    Children =
                    {
                        new Map { HeightRequest = 250 }
                            .Assign(out Map)
                    }
                },
                Padding = 0
            }
            .Assign(out MapCard);

        }

        /// <summary>
        /// Two levels of visibility: each icon and label row is bound to its own flag, and the
        /// whole card is hidden by the converter below. For example, OnlineShoppingAvailable true
        /// and ClickCollectAndDeliveryAvailable false show the card with only its first row. Both
        /// false, or a null Store, hide the card entirely.
        /// </summary>
        View AvailabilityView()
        {
            return new Grid
                   {
                       ColumnDefinitions = Columns.Define(IconColumnWidth, Star),
                       RowDefinitions = Rows.Define(Auto, Auto),
                       BackgroundColor = Styles.AppColours.SELREFENGrassLight,
                       Children =
                       {
                           new CachedImage { Source = Images.ClickAndCollect }.Size(18).Left()
                                                                              .Column(0)
                                                                              .Bind(VisualElement.IsVisibleProperty,
                                                                                  "Store.OnlineShoppingAvailable"),
                           new Label { Text = "Click & Collect Available", FontSize = 16 }
                               .Column(1)
                               .Bind(VisualElement.IsVisibleProperty,
                                   "Store.OnlineShoppingAvailable"),

                           new CachedImage { Source = Images.FreeDelivery }
                               .Size(18)
                               .Left()
                               .Column(0)
                               .Row(1)
                               .Bind(VisualElement.IsVisibleProperty,
                                   "Store.ClickCollectAndDeliveryAvailable"),

                           new Label { Text = "Delivery Available", FontSize = 16 }
                               .Column(1)
                               .Row(1)
                               .Bind(VisualElement.IsVisibleProperty,
                                   "Store.ClickCollectAndDeliveryAvailable")
                       }
                   }.Padding(20, 12)
                    .InShadow(out _)
                    .Bind(VisualElement.IsVisibleProperty, "Store",
                        convert: static (StoreStubDTO x) =>
                            x != null && (x.OnlineShoppingAvailable || x.ClickCollectAndDeliveryAvailable));
        }

        /// <summary>
        /// The address label binds the whole Store object, not a path, so the converter can format
        /// the address. A null store maps to an empty FormattedString through its implicit
        /// conversion from string.
        /// </summary>
        GridCardView StoreAddressView()
        {
            return new GridCardView(20)
            {
                Content =
                {
                    ColumnDefinitions = Columns.Define(IconColumnWidth, Star),
                    RowDefinitions = Rows.Define(Auto, Auto),
                    Children =
                    {
                        IconView("\uF5A0").Left().Top().Column(0),
                        new Label
                            {
                                FontSize = 16,
                                LineHeight = 1.05,
                                Text = ""
                            }
                            .Left()
                            .Top()
                            .Column(1)
                            .Bind("Store",
                                convert: static (StoreStubDTO x) =>
                                    x?.ToFormattedAddressStringWithoutStoreName(14) ?? (FormattedString)""),
                        
                        new Label { FontFamily = "fa6-regular", TextColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.Accent, Text = "\uF5EB" }
                            .Left()
                            .Top()
                            .Column(0)
                            .Row(1),
                        new Label
                            {
                                FontSize = 14,
                                LineHeight = 1.05,
                                Text = "Get Directions",
                                TextDecorations = TextDecorations.Underline
                            }
                            .Left()
                            .Top()
                            .Column(1)
                            .Row(1)
                            .WithNativeTouchEffect(ViewModel.GetDirectionsCommand)
                    }
                }
            };
        }

        /// <summary>
        /// The touch effect is applied to the whole card, so a tap anywhere on it, not only on the
        /// number, runs CallStoreCommand. The label text is replaced by the Store.Phone binding
        /// once a store is bound.
        /// </summary>
        GridCardView StorePhoneView()
        {
            return new GridCardView(20)
            {
                Content =
                {
                    ColumnDefinitions = Columns.Define(IconColumnWidth, Star),
                    RowDefinitions = Rows.Define(Auto, Auto),
                    Children =
                    {
                        IconView("\uF095").Left().Top().Column(0),
                        new Label
                            {
                                FontSize = 16,
                                LineHeight = 1.05,
                                Text = "0400000000",
                                TextDecorations = TextDecorations.Underline
                            }
                            .Left()
                            .Top()
                            .Column(1)
                            .Bind("Store.Phone")
                    }
                }
            }.WithNativeTouchEffect(ViewModel.CallStoreCommand);
        }

        /// <summary>
        /// Rows are laid out top to bottom as the header, an optional public-holiday notice, the
        /// container that SetTradingHours fills, and a footnote.
        /// </summary>
        GridCardView TradingHoursView()
        {
            return new GridCardView(20)
            {
                Content =
                {
                    ColumnDefinitions = Columns.Define(IconColumnWidth, Star),
                    RowDefinitions = Rows.Define(Auto, Auto, Auto),
                    Children =
                    {
                        IconView("\uE345").Left().Top().Column(0),
                        new Label
                                {
                                    FontSize = 14,
                                    TextColor = Styles.AppColours.Accent,
                                    Text = "TRADING HOURS",
                                    TranslationY = 1
                                }
                                .Left()
                                .Top()
                                .Column(1)
                                .Margins(0, 0, 0, 10),
                        
                        new Frame
                        {
                            HasShadow = false,
                            Content = new Label { Text = "Closed On Public Holidays", FontSize = 14, TextColor = Styles.AppColours.TextColour }.Center(),
                            BackgroundColor = Styles.AppColours.BackgroundColour, 
                            BorderColor = Styles.AppColours.TextColour, 
                            CornerRadius = 5
                        }
                            .Row(1)
                            .ColumnSpan(2)
                            .Height(40)
                            .FillHorizontal()
                            .Bind(VisualElement.IsVisibleProperty, "ClosedOnPublicHolidays"),
                        
                        new ContentView()
                                .Assign(out TradingHoursGridContainer)
                                .Row(2)
                                .Column(0)
                                .ColumnSpan(2)
                                .Top(),

                        new Label { Text = "* this week only" }
                            .Margins(0, 20, 0, 0)
                            .Row(3)
                            .ColumnSpan(2)
                            .FontSize(16)
                    }
                }
            };
        }

        /// <summary>
        /// Shared factory for the accent-coloured glyph in each card's icon column. It is nudged
        /// down 2 units, and the 1.05 line height matches the card text next to it.
        /// </summary>
        public Label IconView(string glyph)
        {
            return new Label
                   {
                       Text = glyph,
                       TextColor = Styles.AppColours.Accent,
                       FontFamily = "fa6-solid",
                       FontSize = 18,
                       LineHeight = 1.05,
                       TranslationY = 2
                   };
        }

        /// <summary>
        /// Takes either a ready list of days or a text message, and replaces the container's
        /// content with one view for that case. If Value is neither, for example a default OneOf
        /// whose Value is null, both type tests fail and the previous content stays.
        /// </summary>
        public void SetTradingHours(OneOf<List<DayTradingHour>, string> maybeTradingHours)
        {
            var openingHoursInfoView = new StackLayout { }.Top()
                                                          .Row(1)
                                                          .Column(0, 2)
                                                          .Margins(0, 10, 0, 0);

            // The string case shows one centred small label, such as a loading or error message.
            if (maybeTradingHours.Value is string placeholder)
            {
                openingHoursInfoView.Children.Add(new Label
                                                  {
                                                      Text = placeholder,
                                                      FontSize = 12
                                                  }.TextCenter()
                                                   .Center()
                                                   .Column(0, 2)
                                                   .Paddings(0, 20,
                                                       0, 0));

                TradingHoursGridContainer.Content = openingHoursInfoView;
            }
            else if (maybeTradingHours.Value is List<DayTradingHour> tradingHours)
            {
                // The list case renders one DayTradingHourRowView per entry through the items
                // template, in list order.
                var tradingHoursList = new BindableStackLayout
                {
                    ItemsSource = tradingHours,
                    ItemsTemplate = new DataTemplate(() => new DayTradingHourRowView())
                }.Top();

                TradingHoursGridContainer.Content = tradingHoursList;
                // The height is set explicitly at 34 units per entry, so 7 days gives 238 and an
                // empty list gives 0. The row view's real height must stay near 34, or rows will
                // be clipped or spaced apart.
                TradingHoursGridContainer.Height(tradingHours.Count * 34);
            }
        }
    }
}
