/*
 * Builds the rewards summary screen as three stacked white rounded cards inside a scrolling column
 * on the accent background: a loyalty card image with the member number as a barcode and as text,
 * the points balance, and the redeemable dollar amount. The constructor hands the view model and
 * styles to the base view, then assembles the layout once from the frame-building methods. Each
 * balance and number label gets its text through a binding to a MyRewardsViewModel property, so
 * the values refresh when that property changes, not when the view is rebuilt.
 */
using FFImageLoading.Forms;
using LiveChartsCore.Kernel.Sketches;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Screens.Rewards;
using BraraRen.Mobile.Core.Style;
using Thiccness = BraraRen.Mobile.Core.Style.Thiccness;
using Styles = BraraRen.Mobile.Core.Style.Styles;
using Xamarin.CommunityToolkit.LocalizationResources;
using Xamarin.Forms;
using ContentView = Xamarin.Forms.ContentView;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public class RewardsSummaryContentView : BaseContentView<MyRewardsViewModel>
    {
        /// <summary>
        /// The card order in the StackLayout is the on-screen order top to bottom, and the
        /// ScrollView lets the column scroll when the cards are taller than the screen.
        /// </summary>
        public RewardsSummaryContentView(MyRewardsViewModel viewModel, IStyles styles)
            : base(viewModel, styles)
        {
            BackgroundColor = styles.AppColours.Accent;
            Content = new ScrollView
            {
                Padding = 20 * BraraRen.Mobile.Core.Style.Styles.SpacingMultiplier,
                Content = new StackLayout
                {
                    Spacing = 10,
                    Children =
                    {
                        LoyaltyCardFrame(),

                        PointsBalanceFrame(),

                        DollarsBalanceFrame()
                    }

                }
            };
        }

        /// <summary>
        /// Builds the points card: a centred row holding a ribbon icon and the bound points total,
        /// with a fixed caption underneath.
        /// </summary>
        private static Frame PointsBalanceFrame()
            => new Frame {
                CornerRadius = 10,
                BackgroundColor = Color.White,
                Padding = 20 * BraraRen.Mobile.Core.Style.Styles.SpacingMultiplier,
                Content = new StackLayout
                {
                    Children =
                    {
                        new StackLayout
                            {
                                // CenterAndExpand keeps the icon and number together as one unit
                                // centred in the card, rather than stretching across its width.
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Orientation = StackOrientation.Horizontal,
                                Children =
                                {
                                new CachedImage {
                                    // The icon is fixed at 20 by 20 so it stays in proportion
                                    // beside the 24-point number.
                                    Source = Images.Ribbon,
                                    HeightRequest = 20,
                                    WidthRequest = 20,
                                    HorizontalOptions = LayoutOptions.Center
                                },
                                new Label {
                                        FontFamily = Fonts.Semibold,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        FontSize = 24,
                                        HorizontalOptions = LayoutOptions.Center
                                    }.Bind(
                                        Label.TextProperty,
                                        nameof(MyRewardsViewModel.RewardsPoints),
                                        convert: (decimal? x) => $"{x:N2} pts")
                            }
                        },
                     new Label {
                         Text = "Rewards Balance",
                         FontFamily = Fonts.Semibold,
                         HorizontalTextAlignment = TextAlignment.Center,
                         FontSize = 14
                     },
                    }
                }
            };

        /// <summary>
        /// Builds the dollars card the same way as the points card, but without an icon in the row.
        /// </summary>
        private static Frame DollarsBalanceFrame()
            => new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.White,
                Padding = 20 * BraraRen.Mobile.Core.Style.Styles.SpacingMultiplier,
                Content = new StackLayout
                {
                    Children =
                    {
                        new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Orientation = StackOrientation.Horizontal,
                                Children =
                                {
                                    new Label {
                                        FontFamily = Fonts.Semibold,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        FontSize = 24,
                                        HorizontalOptions = LayoutOptions.Center
                                    }.Bind(
                                        Label.TextProperty,
                                        nameof(MyRewardsViewModel.RewardsDollars),

                                        convert: (decimal? x) =>
                                        $"{x?.ToDollarCurrencyString() ?? ""}")
                            }
                        },
                     new Label {
                         Text = "Dollar Amount Redeemable In-Store",
                         FontFamily = Fonts.Semibold,
                         HorizontalTextAlignment = TextAlignment.Center,
                         FontSize = 14
                     },
                    }
                }
            };

        /// <summary>
        /// Builds the loyalty card: the card image, then the member number drawn in the barcode
        /// font, then the same number as plain text. Horizontal padding is zero, so the side
        /// spacing comes from the margin on the card image instead.
        /// </summary>
        private Frame LoyaltyCardFrame()
            => new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.White,
                Padding = new Xamarin.Forms.Thickness(0, 20).Multiply(Styles.SpacingMultiplier),
                Content = new StackLayout
                {
                    Children =
                    {
                        LoyaltyCard().Margin(10 * Styles.SpacingMultiplier, 0),
                        new Label
                        {
                            FontFamily = Fonts.Barcode,
                            FontSize = 60
                        }
                        .Center()
                        .TextCenter()
                        .Margins(2, 10, 2, -20).Bind(Label.TextProperty,
                                 nameof(MyRewardsViewModel.RewardsNumber),
                                 convert: (string x) => $"*{x}*"),
                        new Label {
                            TextColor = Styles.AppColours.Accent,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 16
                        }.Center().TextCenter().Bind(Label.TextProperty, nameof(MyRewardsViewModel.RewardsNumber))
                    }
                }
            };

        /// <summary>
        /// Wraps the card image in its own rounded Frame so its corners are clipped to match the
        /// cards around it. The image is 180 high and uses Aspect.Fill, so it stretches to the
        /// width of the frame and is not cropped.
        /// </summary>
        private View LoyaltyCard()
            => new Frame
            {
                CornerRadius = 10,
                Content = new CachedImage
                {
                    Source = Images.RewardsCard,
                    HeightRequest = 180,
                    Aspect = Aspect.Fill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Xamarin.Forms.Thickness(10, 0)
                }
            };
    }
}
