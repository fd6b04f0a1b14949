/*
 * Shows a rewards account's transaction history as a vertical list grouped by month, built in code
 * with the community toolkit markup helpers. The view model's Transactions list of
 * GroupedTransactionList items drives both the rows and the list's height. Each group shows a
 * month header and then one card per transaction with its date, price, signed points and store.
 * When Transactions has no groups, a message takes the place of the rows and the height is fixed
 * so the message has room.
 */
using System;
using System.Collections.Generic;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Style;
using NodaTime;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Transaction = BraraRen.DTO.Rewards.LoyaltyOneApiTransactionDTO;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    // View -------------------------------------------------------

    public class RewardsTransactionHistoryContentView : BaseContentView<MyRewardsViewModel>
    {
        /// <summary>
        /// Builds the whole list once, and every binding below resolves against the view model
        /// passed to the base class. The styles supply the header and point colours. Points use two
        /// labels. The first holds only a sign: "+" for zero or above, "-" below, coloured Accent
        /// or SELREFENRed to match. The second holds the absolute value to two decimals, so -12.5
        /// shows as "-" then "12.50 pts".
        /// </summary>
        public RewardsTransactionHistoryContentView(MyRewardsViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // Android measures every item, while other platforms size all rows from the first one.
            // That suits this card, whose grid has three fixed 20-unit rows. KeepScrollOffset
            // holds the user's position when Transactions changes, and the 5-unit header leaves a
            // gap above the first group. Each group header formats its LocalDate Month as short
            // month name and four-digit year, upper-cased. In a card, the Date string goes through
            // DateTime.Parse and is shown again as day, short month and year. The points stack
            // spans all three rows of the Auto column, so it sits centred vertically at the right
            // edge.
            Content = new CollectionView
            {
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    ItemSpacing = 1,
                },

                Header = new BoxView().Height(5),

                IsGrouped = true,
                ItemSizingStrategy = Device.RuntimePlatform == Device.Android
                    ? ItemSizingStrategy.MeasureAllItems
                    : ItemSizingStrategy.MeasureFirstItem,
                ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
                GroupHeaderTemplate = new DataTemplate(() => new Label()
                        {
                            TextColor = Styles.AppColours.GreyWeb,
                            FontSize = 16,
                            FontFamily = "Semibold"
                        }
                        .Padding(20, 10)
                        .Bind(Label.TextProperty,
                            nameof(GroupedTransactionList.Month),
                            convert: (LocalDate d) => d.ToString("MMM yyyy", null).ToUpper())),
                ItemTemplate = new DataTemplate(() => new ContentView 
                        { BackgroundColor = Color.White }
                        .Content(
                            new Grid
                            {
                                Margin = new Thickness(20, 10),
                                RowSpacing = 4,
                                RowDefinitions = Rows.Define(20, 20, 20),
                                ColumnDefinitions = Columns.Define(Star, Auto),
                                Children =
                                {
                                    new Label {FontSize = 14, FontFamily = "Semibold"}
                                        .Left().Top()
                                        .Row(0).Column(0)
                                        .Bind(Label.TextProperty,
                                            nameof(Transaction.Date),
                                            convert: (string x) => DateTime.Parse(x).ToString("dd MMM yyyy")),

                                    new Label {FontSize = 14, FontFamily = "Regular"}
                                        .Left().Top()
                                        .Row(1).Column(0)
                                        .Bind(Label.TextProperty,
                                            nameof(Transaction.TotalPrice),
                                            convert: (decimal x) => x.ToDollarCurrencyString()),

                                    new StackLayout
                                        {
                                            Orientation = StackOrientation.Horizontal,
                                            Children =
                                            {
                                                new Label {FontSize = 16, FontFamily = "Semibold"}
                                                    .CenterVertical().Right()
                                                    .Bind(Label.TextProperty,
                                                        nameof(Transaction.TotalPoints),
                                                        convert: (decimal x) => x >= 0 ? "+" : "-")
                                                    .Bind(Label.TextColorProperty,
                                                        nameof(Transaction.TotalPoints),
                                                        convert: (decimal x) => x >= 0 
                                                            ? Styles.AppColours.Accent 
                                                            : Styles.AppColours.SELREFENRed),
                                                new Label {FontSize = 16, FontFamily = "Semibold"}
                                                    .CenterVertical().Right()
                                                    .Bind(Label.TextProperty,
                                                        nameof(Transaction.TotalPoints),
                                                        convert: (decimal x) => $"{Math.Abs(x):N2} pts")
                                            }
                                        }
                                        .CenterVertical().Right()
                                        .Column(1).Row(0,3),

                                    new StackLayout
                                    {
                                        Orientation = StackOrientation.Horizontal,
                                        Children =
                                        {
                                            new Label
                                            {
                                                // This label shows a glyph from the fa6-regular font
                                                // beside the store name. The store label strips a
                                                // fixed prefix with Replace, which removes that text
                                                // wherever it occurs in the name. On the list
                                                // itself, HeightRequest is -1 when any group exists,
                                                // leaving the height to layout. With zero groups it
                                                // is 200, so the empty message stays visible.
                                                // ItemsSource binds to the same Transactions
                                                // property, so the rows and the height change
                                                // together.
                                                FontFamily = "fa6-regular",
                                                Text = "\uf54f",
                                                FontSize = 10
                                            }
                                                .CenterHorizontal()
                                                .TextCenterHorizontal()
                                                .CenterVertical()
                                                .TextCenterVertical(),
                                            new Label {FontSize = 12, FontFamily = "Regular"}
                                                .CenterVertical()
                                                .TextCenterVertical()
                                                .Bind(
                                                    Label.TextProperty,
                                                    nameof(Transaction.Store),
                                                    BindingMode.OneWay,
                                                    convert: (string x) => x.Replace("MelveNor Zalretor ", ""))
                                        }
                                    }.Row(2)
                                }
                            }
                        )),
                EmptyView = new Label
                {
                    Text = "It looks like you haven't made any transactions with your rewards account yet.\r\n\r\nShop online or in store using your rewards card to earn points.\r\n",
                    FontSize = 14
                }.Padding(34, 10)
            }.Bind(
                CollectionView.HeightRequestProperty,
                nameof(MyRewardsViewModel.Transactions),
                convert: (List<GroupedTransactionList> x) => x.Count > 0 ? -1 : 200)
            
            .Bind(ItemsView.ItemsSourceProperty, nameof(MyRewardsViewModel.Transactions));
        }
    }
}
