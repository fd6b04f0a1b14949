/*
 * Builds the "Offers" tab of the rewards screen in code, using Xamarin.Forms with CommunityToolkit
 * markup extensions, and binds every part of it to a MyRewardsViewModel. The constructor lays out
 * a four-row grid. Row 0 holds three mode toggles. Row 1 holds an empty state and a horizontal
 * list of offers. Rows 2 and 3 hold three lists stacked on top of each other, whose visibility
 * converters let at most one show for the current OffersMode. The private list builders pass
 * OfferCard or OfferCardCompact as DataTemplate factories, so each item gets a new card bound to a
 * RewardsOfferViewModel. Tapping a card calls ViewModel.ShowOfferDetails, and its button runs the
 * item's ActionCommand.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Screens.Homepage.HomepageContent.RewardsSection;
using BraraRen.Mobile.Core.Screens.Rewards;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

// ReSharper disable AccessToStaticMemberViaDerivedType
namespace BraraRen.Mobile.Core.Screens.Rewards;

/// <summary>
/// This is the "Offers" tab of the "Rewards" screen.
/// It shows a list of offers and swtich between modes (all, for you, activated)
/// </summary>
public class RewardsOffersContentView : BaseContentView<MyRewardsViewModel>
{
    /// <summary>
    /// Fixed width of each OfferCard in the horizontal list. OfferCard also fixes its height at
    /// 324. Its first row is 135 high and holds the landscape image, whose -16 side margins cancel
    /// the card's 16 side padding so the image spans the full card width. Tapping the card passes
    /// its BindingContext to ShowOfferDetails; if that context is not a RewardsOfferViewModel, the
    /// "as" cast hands over null.
    /// </summary>
    private const double OfferCardWidth = 288;

    /// <summary>
    /// Builds the whole view tree once; after that, only bindings change what is shown. Path
    /// bindings resolve against the BindingContext, but many converters below read ViewModel
    /// directly. The two must therefore be the same object for the visibility rules to agree. A
    /// converter that reads ViewModel is recomputed only when the property named in its own binding
    /// raises a change.
    /// </summary>
    public RewardsOffersContentView(MyRewardsViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        // Light background set from a hex string; the cards' shadows (InShadow) sit on top of it.
        BackgroundColor = Color.FromHex("#f8f9fa");

        // Page padding scales with SpacingMultiplier; a multiplier of 1 gives 20 on every side.
        // The horizontal scroll view later uses fixed -20 side margins and a 20 left padding to
        // undo this, so any change here has to be matched there.
        Padding = 20 * BraraRen.Mobile.Core.Style.Styles.SpacingMultiplier;

        // The entire view, indented to account for the page padding.
        Content = new Grid
        {
            RowDefinitions = Rows.Define(Auto, Auto, Auto, Auto),
            RowSpacing = 12,

            Children =
            {
                // Mode selector btns: All / For you / Activated
                new StackLayout
                {
                    // Each toggle sends its own mode as CommandParameter to
                    // ChangeRewardsOfferModeCommand. Its IsToggled converter is true only when
                    // OffersMode equals that mode, so exactly one toggle is on for any single mode
                    // value. The labels are built from counts. For example, with AllOffersCount 5
                    // and OffersMode JustForYou, the first button reads "All offers (5)" and is
                    // not toggled. The stack's bottom padding of 12 adds to the grid's RowSpacing
                    // of 12.
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 8,

                    Children =
                    {
                        // All offers mode selector
                        new RoundedToggleButton { CommandParameter = RewardsScreenOffersMode.All }
                            .Bind
                            (
                                Button.TextProperty,
                                nameof(MyRewardsViewModel.AllOffersCount),
                                convert: (int x) => $"All offers ({x})"
                            )
                            .Bind
                            (
                                RoundedToggleButton.IsToggledProperty,
                                nameof(MyRewardsViewModel.OffersMode),
                                convert: (RewardsScreenOffersMode x) => x == RewardsScreenOffersMode.All
                            )
                            .Bind(Button.CommandProperty, nameof(MyRewardsViewModel.ChangeRewardsOfferModeCommand)),

                        // For you mode selector
                        new RoundedToggleButton { CommandParameter =  RewardsScreenOffersMode.JustForYou }
                            .Bind
                            (
                                Button.TextProperty,
                                nameof(MyRewardsViewModel.OffersJustForYouCount),
                                convert: (int x) => $"Just for you ({x})"
                            )
                            .Bind
                            (
                                RoundedToggleButton.IsToggledProperty, nameof(MyRewardsViewModel.OffersMode),
                                convert: (RewardsScreenOffersMode x) => x == RewardsScreenOffersMode.JustForYou
                            )
                            .Bind(Button.CommandProperty, nameof(MyRewardsViewModel.ChangeRewardsOfferModeCommand)),

                        // Activated offers mode selector
                        new RoundedToggleButton { CommandParameter = RewardsScreenOffersMode.Activated }
                            .Bind
                            (
                                Button.TextProperty,
                                nameof(MyRewardsViewModel.ActivatedOffersCount),
                                convert: (int x) => $"Activated ({x})"
                            )
                            .Bind
                            (
                                RoundedToggleButton.IsToggledProperty,
                                nameof(MyRewardsViewModel.OffersMode),
                                convert: (RewardsScreenOffersMode x) => x == RewardsScreenOffersMode.Activated
                            )
                            .Bind(Button.CommandProperty, nameof(MyRewardsViewModel.ChangeRewardsOfferModeCommand))
                    }
                }.Paddings(bottom: 12)
                .Row(0),

                // Content: empty state and horizontal list of offers just for you (hidden in "Activated" mode)
                new Grid
                {
                    Children =
                    {
                        EmptyView().Bind(VisualElement.IsVisibleProperty, nameof(MyRewardsViewModel.AllOffersCount), convert: (int x) => ViewModel.OffersMode == RewardsScreenOffersMode.JustForYou ? ViewModel.OffersJustForYouCount == 0 : ViewModel.OffersMode == RewardsScreenOffersMode.All && ViewModel.AllOffersCount == 0),

                        // Just for you
                        HorizontalJustForYouOffersList().Bind(VisualElement.IsVisibleProperty, nameof(MyRewardsViewModel.OffersForYou), convert: (System.Collections.Generic.List<RewardsOfferViewModel> x) => x?.Count > 0 && ViewModel.OffersMode == RewardsScreenOffersMode.All)
                    }
                }.Bind(VisualElement.IsVisibleProperty, nameof(MyRewardsViewModel.OffersMode), convert: (RewardsScreenOffersMode x) => x != RewardsScreenOffersMode.Activated).Top().Row(1),

                // Content: list of offers
                // Just for you
                VerticalJustForYouOffersList().Bind(VisualElement.IsVisibleProperty, nameof(MyRewardsViewModel.OffersMode), convert: (RewardsScreenOffersMode x) => x == RewardsScreenOffersMode.JustForYou && ViewModel.OffersForYou?.Count > 0).Row(2).RowSpan(2),

                // All offers
                AvailableOffersList().Bind(VisualElement.IsVisibleProperty, nameof(MyRewardsViewModel.NonInteractiveOffers), convert: (System.Collections.Generic.List<RewardsOfferViewModel> x) => x?.Count > 0 && ViewModel.OffersMode == RewardsScreenOffersMode.All).Row(2).RowSpan(2),

                // Activated offers
                ActivatedOffersList().Bind(VisualElement.IsVisibleProperty, nameof(MyRewardsViewModel.OffersMode), convert: (RewardsScreenOffersMode x) => x == RewardsScreenOffersMode.Activated).Row(2).RowSpan(2)
            }
        };
    }

    /// <summary>
    /// Its visibility binding, set in the constructor, listens to AllOffersCount but ignores the
    /// value passed in. In JustForYou mode it is visible when OffersJustForYouCount is 0. In All
    /// mode it is visible when AllOffersCount is 0. In Activated mode it is hidden, and its parent
    /// grid is hidden too. For example, in JustForYou mode with AllOffersCount 8 and
    /// OffersJustForYouCount 0, the empty state shows. The result is only recomputed when
    /// AllOffersCount changes.
    /// </summary>
    private View EmptyView() =>
        new StackLayout
        {
            Spacing = 16,
            Children =
            {
                new CachedImage { Source = Images.Present }.Size(64),
                new Label { Text = "You're all caught up!", TextColor = Styles.AppColours.TextColour, FontSize = 18, FontFamily = "Semibold" }.Center().TextCenter(),
                new Label { Text = "At the moment, we don't have new exclusive offers for you.", TextColor = Styles.AppColours.GreyBlue, FontSize = 16, FontFamily = "Regular" }.Center().TextCenter()
            }
        }.Center();

    /// <summary>
    /// A horizontally scrolling list of offers (visibility is controlled externally)
    /// </summary>
    private View HorizontalJustForYouOffersList()
    {
        // In the constructor this list is visible only in All mode and only when OffersForYou has
        // at least one item. A null list gives "x?.Count > 0" as false. Tapping "View all" calls
        // ChangeRewardsOfferMode(JustForYou) directly, which hides this list and shows the
        // vertical one.
        const string text = "Offers just for you";

        // Column 0 (star) takes the heading and column 1 (auto) takes "View all"; the scroll view
        // spans both columns in row 1. Its -20 side margins push it into the page padding so cards
        // can scroll to the screen edges, and its left padding of 20 lines the first card up with
        // the heading. DataTemplate(OfferCard) builds a new card for each OffersForYou item. On
        // that card, the button's colours flip when Offer.State is "activated": the background
        // becomes CardColour and the text Accent, and the reverse for any other state. The button
        // is hidden only when Action.Kind is exactly "none".
        return new Grid
        {
            ColumnDefinitions = Columns.Define(Stars(1), Auto),
            RowDefinitions = Rows.Define(Auto, Auto),

            Children =
            {
                // Heading
                new Label { Text = text, TextColor = Styles.AppColours.TextColour, FontSize = 16, FontFamily = "Bold" }.CenterVertical(),

                new Label { Text = "View all", TextColor = Styles.AppColours.TextColour, FontSize = 14, FontFamily = "Regular", TextDecorations = TextDecorations.Underline }.End().CenterVertical().WithNativeTouchEffect(() => ViewModel.ChangeRewardsOfferMode(RewardsScreenOffersMode.JustForYou)).Column(1),

                // Horizontally scrolling list
                new ScrollView
                {
                    // We use negative margins to enable the cards to overflow
                    Orientation = ScrollOrientation.Horizontal,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Always,

                    Content = new BindableStackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 12,
                        ItemsTemplate = new DataTemplate(OfferCard)
                    }.Bind(BindableLayout.ItemsSourceProperty, nameof(MyRewardsViewModel.OffersForYou))
                }.Margins(
                    left: -20,
                    right: -20
                ).Paddings(
                    left: 20,
                    bottom: 12
                ).Row(1).ColumnSpan(2)
            }
        };
    }

    /// <summary>
    /// A vertically scrolling list of offers
    /// </summary>
    private View VerticalJustForYouOffersList() =>
        new Grid
        {
            ColumnDefinitions = Columns.Define(Stars(1), Auto),
            RowDefinitions = Rows.Define(Auto, Auto),

            Children =
            {
                // Heading
                new Label
                    {
                        // This grid is shown only in JustForYou mode with a non-empty
                        // OffersForYou. Its visibility binding listens to OffersMode and reads
                        // OffersForYou through ViewModel, so a list that fills while already in
                        // that mode does not by itself re-run the check. It shares rows 2–3 with
                        // the other two lists and uses the compact card for each OffersForYou
                        // item.
                        Text = "Offers just for you",
                        TextColor = Styles.AppColours.TextColour,
                        FontSize = 16,
                        FontFamily = "Bold"
                    }
                    .CenterVertical(),

                // Vertical list
                new BindableStackLayout
                    {
                        Spacing = 12,
                        ItemsTemplate = new DataTemplate(OfferCardCompact)
                    }
                    .Bind(BindableLayout.ItemsSourceProperty, nameof(MyRewardsViewModel.OffersForYou))
                    .Row(1).ColumnSpan(2)
            }
        };

    /// <summary>
    /// A vertically scrolling list of available offers (mode "All")
    /// </summary>
    private View AvailableOffersList()
        => new Grid
        {
            ColumnDefinitions = Columns.Define(Stars(1), Auto),
            RowDefinitions = Rows.Define(Auto, Auto),

            Children =
            {
                // Heading
                new Label
                    {
                        // Shown only in All mode with a non-empty NonInteractiveOffers. The
                        // binding listens to NonInteractiveOffers and reads OffersMode through
                        // ViewModel, so a mode switch alone does not re-run this converter. In All
                        // mode, the horizontal OffersForYou list in row 1 sits above this list.
                        Text = "Available offers",
                        TextColor = Styles.AppColours.TextColour,
                        FontSize = 16,
                        FontFamily = "Bold"
                    }
                    .CenterVertical(),

                // Vertical list
                new BindableStackLayout
                    {
                        Spacing = 12,
                        ItemsTemplate = new DataTemplate(OfferCardCompact)
                    }
                    .Bind(BindableLayout.ItemsSourceProperty, nameof(MyRewardsViewModel.NonInteractiveOffers))
                    .Row(1).ColumnSpan(2)
            }
        };

    /// <summary>
    /// A vertically scrolling list of activated offers (mode "Activated")
    /// </summary>
    private View ActivatedOffersList()
    {
        // The whole grid is visible exactly when OffersMode is Activated. Inside it, the message
        // and the list share row 1 and switch on ActivatedOffers: with 0 items only the message
        // shows, with 3 items only the list shows. When ActivatedOffers is null, both "x?.Count ==
        // 0" and "x?.Count > 0" evaluate to false, so only the heading remains.
        return new Grid
        {
            ColumnDefinitions = Columns.Define(Stars(1), Auto),
            RowDefinitions = Rows.Define(Auto, Auto),

            Children =
            {
                // Heading
                new Label
                    {

                        // The heading has no visibility binding, so it shows in every state of the
                        // list below, including empty and null.
                        Text = "Activated offers",
                        TextColor = Styles.AppColours.TextColour,
                        FontSize = 16,
                        FontFamily = "Bold"
                    }
                    .CenterVertical(),

                // Message shown when the list (next object) is empty
                new Label
                    {
                        Text = "At the moment, you don't have any activated offers.",
                        TextColor = Styles.AppColours.GreyBlue,
                        FontSize = 16,
                        FontFamily = "Regular"
                    }
                    .Row(1)
                    .Bind
                    (
                        VisualElement.IsVisibleProperty,
                        nameof(MyRewardsViewModel.ActivatedOffers),
                        convert: (System.Collections.Generic.List<RewardsOfferViewModel> x) => x?.Count == 0
                    )
                    .Center()
                    .TextCenter(),

                // Vertical list
                new BindableStackLayout
                    {
                        Spacing = 12,
                        ItemsTemplate = new DataTemplate(OfferCardCompact)
                    }
                    .Bind
                    (
                        BindableLayout.ItemsSourceProperty, nameof(MyRewardsViewModel.ActivatedOffers)
                    )
                    .Bind
                    (
                        VisualElement.IsVisibleProperty,
                        nameof(MyRewardsViewModel.ActivatedOffers),
                        convert: (System.Collections.Generic.List<RewardsOfferViewModel> x) => x?.Count > 0
                    )
                    .Row(1).ColumnSpan(2)
            }
        };
    }

    /// <summary>
    /// A rounded rectangle card containing an image, title, subtitle and expiration information about an offer
    /// and an "activate" button at the bottom.
    /// This card is intended to be used in a horizontal list (see also "OfferCardCompact").
    /// </summary>
    private View OfferCard()
        => new Grid
        {
            RowDefinitions = Rows.Define(135d, Auto, Auto, Star, Auto, Auto),
            RowSpacing = 12,

            Children =
            {
                // Heading (title) image:
                new CachedImage { Aspect = Aspect.AspectFill }.Bind
                    (
                        CachedImage.SourceProperty,
                        nameof(RewardsOfferViewModel.Offer) + "."
                            + nameof(RewardsOfferViewModel.Offer.Image) + "."
                            + nameof(RewardsOfferViewModel.Offer.Image.LandscapeUrl)
                    ).Fill()
                    .Margins(left: -16, right: -16),

                // Title:
                new Label
                    {
                        TextColor = Styles.AppColours.TextColour,
                        FontSize = 18,
                        FontFamily = "Bold",
                        LineBreakMode = LineBreakMode.TailTruncation
                    }
                    .Bind
                    (
                        Label.TextProperty,
                        nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.Headline)
                    ).Row(1),

                // Subtitle:
                new Label
                    {
                        TextColor = Styles.AppColours.TextColour,
                        FontSize = 16,
                        FontFamily = "Regular",
                        LineBreakMode = LineBreakMode.TailTruncation
                    }
                    .Margins(top: -8)
                    .Bind
                    (
                        Label.TextProperty,
                        nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.Subtitle)
                    ).Row(2),

                // Expiration information:
                new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 12,
                        Children =
                        {
                            // Expiration date:
                            new Label
                                {
                                    // When ExpiredOn has a value, its date part is formatted as
                                    // day and abbreviated month using the current culture.
                                    // Trim('.') then strips any dot at either end, so a month
                                    // abbreviation ending in a dot is shown without it. A null
                                    // ExpiredOn gives an empty label. "Expires soon" shows when
                                    // the expiry date is earlier than today plus 7 days: 6 days
                                    // ahead shows it, 7 days ahead does not, and past dates also
                                    // show it. For a null date the lifted comparison yields null,
                                    // and "== true" turns that into hidden.
                                    TextColor = Styles.AppColours.GreyBlue,
                                    FontSize = 12,
                                    FontFamily = "Regular"
                                }
                                .Bind
                                (
                                    Label.TextProperty,
                                    nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.ExpiredOn),
                                    convert: (DateTimeOffset? x) => x.HasValue
                                        ? $"Ends {x.Value.Date:dd MMM}".Trim('.')
                                        : ""
                                ),

                            // Expiration soon:
                            new Label
                                {
                                    Text = "Expires soon",
                                    TextColor = Styles.AppColours.SELREFENRed,
                                    FontSize = 12,
                                    FontFamily = "Semibold"
                                }
                                .Bind
                                (
                                    VisualElement.IsVisibleProperty,
                                    nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.ExpiredOn),
                                    convert: (DateTimeOffset? x) => (x?.Date < DateTimeOffset.Now.Date + TimeSpan.FromDays(7)) == true
                                )
                        }
                    }.Row(3),

                // Activated badge:
                new ActivatedBadge { }
                    .Bind(IsVisibleProperty, nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.State), convert: (string x) => x == "activated")
                    .Row(4).Start(),

                // Action button:
                new Button { BorderWidth = 1, BorderColor = Styles.AppColours.Accent, FontSize = 16 }
                    .Bind
                    (
                        Button.TextProperty,
                        nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.Action) + "." + nameof(RewardsOfferViewModel.Offer.Action.Label)
                    )
                    .Bind
                    (
                        Button.BackgroundColorProperty,
                        nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.State),
                        convert: (string x) => x == "activated"
                            ? Styles.AppColours.CardColour
                            : Styles.AppColours.Accent
                    )
                    .Bind
                    (
                        Button.TextColorProperty,
                        nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.State),
                        convert: (string x) => x == "activated" ? Styles.AppColours.Accent : Styles.AppColours.CardColour
                    )
                    .Bind(Button.CommandProperty, nameof(RewardsOfferViewModel.ActionCommand))
                    .Bind
                    (
                        VisualElement.IsVisibleProperty,
                        nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.Action) + "." + nameof(RewardsOfferViewModel.Offer.Action.Kind),
                        convert: (string x) => x != "none"
                    )
                    .Row(4).Right().Height(40)
            }
        }
        .Width(OfferCardWidth)
        .Height(324)
        .Top()
        .Left()
        .Paddings(left: 16, right: 16)
        .TapGesture(x => x.Tapped += (sender, args) => ViewModel.ShowOfferDetails(x.BindingContext as RewardsOfferViewModel))
        .InShadow(out _);

    /// <summary>
    /// A smaller version of "OfferCard" but better suited for a vertical list.
    /// </summary>
    private View OfferCardCompact()
        => new Grid
        {
            Children =
            {
                new CachedImage { Aspect = Aspect.AspectFill }.Bind
                    (
                        CachedImage.SourceProperty,
                        nameof(RewardsOfferViewModel.Offer) + "."
                            + nameof(RewardsOfferViewModel.Offer.Image) + "."
                            + nameof(RewardsOfferViewModel.Offer.Image.PortraitUrl)
                    )
                    .Fill()
                    .Margins(top: -16, bottom: -16)
                    .RowSpan(4),

                // Title:
                new Label
                    {
                        TextColor = Styles.AppColours.TextColour,
                        FontSize = 18,
                        FontFamily = "Bold",
                        LineBreakMode = LineBreakMode.TailTruncation
                    }
                    .Bind
                    (
                        Label.TextProperty,
                        nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.Headline)
                    ).Column(1).Row(0),

                // Subtitle:
                new Label
                    {
                        TextColor = Styles.AppColours.TextColour,
                        FontSize = 16,
                        FontFamily = "Regular",
                        LineBreakMode = LineBreakMode.TailTruncation
                    }
                    .Margins(top: -8)
                    .Bind
                    (
                        Label.TextProperty,
                        nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.Subtitle)
                    ).Column(1).Row(1),

                // Expiration information:
                new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 12,
                        Children =
                        {
                            new Label
                                {
                                    // The compact card repeats the big card's expiry text and
                                    // "Expires soon" rules, so changes to one should be made to
                                    // both. Its image uses PortraitUrl in a fixed 114 column
                                    // spanning four rows, and its -16 top margin cancels the
                                    // card's top padding of 16. The text, badge and button sit in
                                    // the star column. Its button takes the Secondary style with
                                    // no state-based colours and is hidden only when Action.Kind
                                    // is "none". Tapping the card calls ShowOfferDetails just as
                                    // the big card does.
                                    TextColor = Styles.AppColours.GreyBlue,
                                    FontSize = 12,
                                    FontFamily = "Regular"
                                }
                                .Bind
                                (
                                    Label.TextProperty,
                                    nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.ExpiredOn),
                                    convert: (DateTimeOffset? x) => x.HasValue
                                        ? $"Ends {x.Value.Date:dd MMM}".Trim('.')
                                        : ""
                                ),

                            new Label
                                {
                                    Text = "Expires soon",
                                    TextColor = Styles.AppColours.SELREFENRed,
                                    FontSize = 12,
                                    FontFamily = "Semibold"
                                }
                                .Bind
                                (
                                    VisualElement.IsVisibleProperty,
                                    nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.ExpiredOn),
                                    convert: (DateTimeOffset? x) => (x?.Date < DateTimeOffset.Now.Date + TimeSpan.FromDays(7)) == true
                                )
                        }
                    }.Column(1).Row(2),
                new ActivatedBadge { }
                    .Bind(IsVisibleProperty, nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.State), convert: (string x) => x == "activated")
                    .Row(3).Column(1).Start(),

                // Action button:
                new Button()
                    .FontSize(16)
                    .SetStyle(SelrefenButtonStyle.Secondary)
                    .Bind
                    (
                        Button.TextProperty,
                        nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.Action) + "." + nameof(RewardsOfferViewModel.Offer.Action.Label)
                    )
                    .Bind(Button.CommandProperty, nameof(RewardsOfferViewModel.ActionCommand))
                    .Bind
                    (
                        VisualElement.IsVisibleProperty,
                        nameof(RewardsOfferViewModel.Offer) + "." + nameof(RewardsOfferViewModel.Offer.Action) + "." + nameof(RewardsOfferViewModel.Offer.Action.Kind),
                        convert: (string x) => x != "none"
                    )
                    .Row(3).Column(1).Right().Height(40)
            },

            ColumnDefinitions = Columns.Define(114d, Star),
            RowDefinitions = Rows.Define(Auto, Auto, Star, Auto, Auto),
            ColumnSpacing = 12,
            RowSpacing = 12
        }
        .FillHorizontal()
        .Top()
        .Height(209)
        .Paddings(top: 16, right: 16, bottom: 4)
        .TapGesture(x => x.Tapped += (sender, args) => ViewModel.ShowOfferDetails(x.BindingContext as RewardsOfferViewModel))
        .InShadow(out _);
}
