/*
 * Builds the tabbed dashboard page in code and keeps it in step with its DashboardViewModel
 * through ReactiveUI observables. The constructor lays out a fixed header over a scrolling body,
 * then wires scroll, data, rewards and offers streams to the view. The screen state manager drives
 * the loading, error and main views that this page exposes through its interface. OnData receives
 * new dashboard data, fades the header in and merges the data into the content stack. Offers and
 * the points badge are rebuilt or updated whenever the view model publishes new values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO;
using FFImageLoading.Forms;
using BraraRen.DTO.Dashboard;
using BraraRen.DTO.Rewards;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    /// <summary>
    /// Fields are filled by Assign(out ...) while Content is built in the constructor, so they are
    /// null before that.
    /// </summary>
    public class DashboardPage : BasePage<DashboardViewModel>, IScreenStateView<GetAppDashboardResponse>
    {

        public View MainHeaderView;
        public Grid MainContentGrid;
        public ContentView OffersContentView;
        public Grid DashboardAndOffersContentGrid;
        public DashboardContentStack MainDashboardContent;
        public View ErrorContent;

        /// <summary>
        /// Called once, with the view model's navigation service, while the main content grid is
        /// built.
        /// </summary>
        private readonly Func<Prism.Navigation.INavigationService, DashboardContentStack>
            _dashboardContentStackFactory;

        private ScrollView MainContentScrollView;
        private View MiniHeaderView;
        private Label HiLabel;
        public ActivityIndicator LoadingIndicator;
        private Label PointsLabel;
        public ScreenStateManager<GetAppDashboardResponse> ScreenStateManager;

        protected override bool ExpectedPresentationIsTabbedHint => true;

        /// <summary>
        /// These three mappings hand the screen state manager the views it switches between, so
        /// each field must be assigned before the manager is created.
        /// </summary>
        View IScreenStateView<GetAppDashboardResponse>.MainContent => DashboardAndOffersContentGrid;
        
        View IScreenStateView<GetAppDashboardResponse>.ErrorContent => ErrorContent;
        
        ActivityIndicator IScreenStateView<GetAppDashboardResponse>.LoadingContent => LoadingIndicator;

        public DashboardPage(DashboardViewModel viewModel, IStyles styles, Func<Prism.Navigation.INavigationService, DashboardContentStack>dashboardContentStackFactory) : base(viewModel, styles)
        {
            // The factory must be stored before Content is built, because GetMainContentGrid calls
            // it.
            _dashboardContentStackFactory = dashboardContentStackFactory;
            BackgroundColor = Styles.AppColours.Primary;
            StatusBarColor = Styles.AppColours.Accent;
            Title = "braraRen";
            IconImageSource = TabIcon.Create("home");
            // The main content spans both rows, with the 50-unit accent strip and the header drawn
            // over it. GetMainContentGrid runs before GetMainHeaderView, so the scroll view exists
            // when the header's handlers are wired below.
            Content = new Grid()
            {
                BackgroundColor = Styles.AppColours.Primary,
                RowSpacing = 0,
                RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Star),
                Children =
                {
                    // This is where everything goes
                    GetMainContentGrid().Row(0, 2),
                    
                    new BoxView()
                    {
                        BackgroundColor = Styles.AppColours.Accent,
                    }.Height(50).Top(),

                    GetMainHeaderView().Margins(right: IsAndroid ? 0 : 8).Top().Row(0).Assign(out MainHeaderView),
                }
            };

            // Created only after Content is built, because the manager reads MainContent,
            // ErrorContent and LoadingContent through this page.
            ScreenStateManager =
                new ScreenStateManager<GetAppDashboardResponse>(this, ViewModel, Disposables);
            if (!IsAndroid)
            {
                // Outside Android the header scrolls away with the content and fades. Opacity
                // works out to (50 - ScrollY) / 100, floored at 0. ScrollY 0 gives 0.5, an
                // overscroll of -50 gives 1, and 50 or more gives 0.
                MainContentScrollView.Scrolled += (sender, args) =>
                {
                    MainHeaderView.TranslationY = -args.ScrollY;
                    MainHeaderView.Opacity = Math.Max(0, 1 - ((100D - (-args.ScrollY + 50)) / 100));
                    // Below 100 the accent colour stays behind the bounce area. Past that the
                    // normal background shows.
                    MainContentScrollView.BackgroundColor = args.ScrollY < 100 ? Styles.AppColours.Accent : Styles.AppColours.BackgroundColour;
                };
            }

            this.WhenAnyValue(x => x.MainHeaderView.Height)
                .Subscribe(x =>
                {
                    // Pads the scroll content by the header's measured height so the first row
                    // starts below the header. This replaces the fixed 80 set in
                    // GetMainContentGrid.
                    MainContentScrollView.Padding(new Thickness(0, x, 0, 0));
                });

            // Zipping the stream with itself shifted by one pairs each ScrollY with the value
            // before it. The filter fires only when the value crosses -100 going down. For
            // example, -90 then -110 fetches once, while -110 then -130 does not fire again.
            this.WhenAnyValue(x => x.MainContentScrollView.ScrollY)
                .Zip(this.WhenAnyValue(x => x.MainContentScrollView.ScrollY).Skip(1),
                    (prev, curr) => (prev, curr))
                // Drag-Down-To-Refresh everything as long as the refresh command isn't already ongoing
                .Where(x => x.curr < -100 && x.prev >= -100)
                .Select(_ => Unit.Default)
                .InvokeCommand(ViewModel.FetchCommand)
                .DisposeWith(Disposables);
            
            // SynchronizationContext.Current is captured here, so the constructor must run on the
            // UI thread for these updates to reach the labels safely. Null summaries are skipped.
            this.WhenAnyValue(x => x.ViewModel.RewardsSummary)
                .WhereNotNull()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(UpdateRewardsContent)
                .DisposeWith(Disposables);
            
            // Each non-null offers list replaces the whole offers view.
            this.WhenAnyValue(x => x.ViewModel.DisplayedOffers)
                .WhereNotNull()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(ShowOffers)
                .DisposeWith(Disposables);
        }

        /// <summary>
        /// Each item is a shadowed grid with an accent bar, an optional thumbnail, a headline and a
        /// subtitle. A tap sends the item to OfferTappedCommand as a CustomerOfferDTO.
        /// </summary>
        private void ShowOffers(List<CustomerOfferDTO> offers)
        {
            OffersContentView.Content = new BindableStackLayout()
                {
                    BackgroundColor = AppColors.BackgroundColour,
                    Spacing = 8,
                    ItemsSource = offers,
                    ItemsTemplate = new DataTemplate(() =>
                    {
                        return new Grid()
                            {
                                RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto),
                                ColumnDefinitions = Columns.Define(GridLength.Auto, GridLength.Auto, GridLength.Auto),
                                Children =
                                {
                                    new BoxView()
                                    {
                                        // The -12 top and bottom margins cancel the item's 12-unit
                                        // vertical padding, so the bar runs the full card height.
                                        BackgroundColor = AppColors.Accent
                                    }.FillVertical().Start().Width(6).Margins(top: -12, right: 0, bottom: -12, left: 0)
                                        .RowSpan(2),

                                    new Image()
                                        {
                                            Aspect = Aspect.AspectFit,
                                        }
                                        .Bind(VisualElement.IsVisibleProperty, nameof(CustomerOfferDTO.Image), convert: (OfferImage x) => !string.IsNullOrEmpty(x?.ThumbnailUrl))
                                        .Bind(Image.SourceProperty, nameof(CustomerOfferDTO.Image) + "." + nameof(OfferImage.ThumbnailUrl))
                                        .Size(22)
                                        .Column(1)
                                        .Start(),
                                    new Label()
                                    {
                                        FontFamily = "Semibold",
                                        FontSize = 18,
                                    }
                                    .Bind(Label.TextProperty, nameof(CustomerOfferDTO.Headline))
                                    .Column(2),
                                    new Label()
                                        {
                                            FontFamily = "Regular",
                                            FontSize = 16,
                                        }
                                        .Bind(Label.TextProperty, nameof(CustomerOfferDTO.Subtitle))
                                        .Column(2)
                                        .Row(1)
                                    
                                }

                            }
                            .Paddings(0, 12, 0, 12)
                            .InShadow(out var shadowView)
                            .WithNativeTouchEffect<ShadowView<Grid>, CustomerOfferDTO>(ViewModel.OfferTappedCommand);
                    })
                }
                .Paddings(20, 16, 20, 8);
            // An empty list hides the section, so no padded blank block is left above the
            // dashboard content.
            OffersContentView.IsVisible = offers.Any();
        }
        
        /// <summary>
        /// The state is matched without regard to case. A null or unknown state matches no case and
        /// leaves the label as it was, which is empty at first.
        /// </summary>
        public void UpdateRewardsContent(CustomerLoyaltyProgramDTO rewardsSummary)
        {
            switch (rewardsSummary.VerifiedState?.ToLower())
            {
                case "verified":
                    // N0 adds group separators and no decimals. Under an English culture, 12345
                    // shows as "12,345 pts".
                    PointsLabel.Text = $"{rewardsSummary.PointsAmount:N0} pts";
                    PointsLabel.TextColor = Styles.AppColours.Accent;
                    break;
                
                case "pending":
                    // Only the verified state shows a number. The other states show a prompt in
                    // grey.
                    PointsLabel.Text = "Rewards Unverified";
                    PointsLabel.TextColor = Styles.AppColours.GreyWeb;
                    break;
                
                case "unmatched":
                case "unset":
                    PointsLabel.Text = "Link Rewards";
                    PointsLabel.TextColor = Styles.AppColours.GreyWeb;
                    break;
            }
        }

        private View GetMainHeaderView()
        {
            // The header starts invisible, and OnData fades it in once data arrives. Its bindings
            // resolve by DashboardViewModel property names against the page's binding context.
            return new Grid()
            {
                Opacity = 0,
                RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto),
                BackgroundColor = Styles.AppColours.Accent,
                Padding = new Thickness(20, 5, 20, 10),
                Children =
                {
                    new Label()
                            {
                                // Left empty here. OnData sets the greeting once data arrives.
                                Text = $"",
                                FontSize = 28,
                            }
                            .TextColor(Styles.AppColours.TextOnPrimaryColour)
                            .FontFamily("Semibold")
                            .Row(0)
                        .Assign(out HiLabel),

                    new Frame()
                    {
                        CornerRadius = 12,
                        Padding = new Thickness(10, 4),
                        BackgroundColor = Color.White,
                        Content = new StackLayout()
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                new CachedImage()
                                {
                                    // The points pill forwards taps to RewardsFrameTappedCommand.
                                    // Its PointsLabel is filled by UpdateRewardsContent.
                                    Source = Images.Ribbon,
                                    HeightRequest = 15,
                                    WidthRequest = 15,
                                    HorizontalOptions = LayoutOptions.Center
                                },
                                new Label() {
                                        Text = $"",
                                        FontSize = 14
                                    }
                                    .Center()
                                    .TextColor(Styles.AppColours.Accent)
                                    .Assign(out PointsLabel),
                                new Label()
                                    {
                                        Text = "arrow-right",
                                        FontSize = 12,
                                    }
                                    .TextColor(Styles.AppColours.Accent)
                                    .FontFamily(fontName:"fa6-thin")
                                    .Center()
                            }
                        }
                    }
                    .WithNativeTouchEffect(ViewModel.RewardsFrameTappedCommand)
                    .Left()
                    .Row(1),
                    
                    new ActivityIndicator()
                    {
                        Color = Styles.AppColours.TextOnPrimaryColour
                    }
                    .Right()
                    .Assign(out LoadingIndicator),
                    
                    new Grid
                    {
                        Children =
                        {

                            new Button()
                            {
                                // The messages button sits in a grid that is shown only when
                                // MessagesCount is above 0. The unread badge over it is shown only
                                // when UnreadMessagesCount is above 0. The badge is
                                // InputTransparent so taps on it reach the button, and its -4
                                // margins push it past the button's corner.
                                Text = "\uF4b6\ufe01",
                                FontFamily = "fa6-regular",
                                FontSize = 18,
                                TextColor = Styles.AppColours.TextColour,
                                BackgroundColor = Styles.AppColours.BackgroundColour,
                                CornerRadius = 20,
                                Padding = 0,
                                Command = ViewModel.ShowMyMessagesCommand,
                            }.Size(40),
                            new Frame()
                            {
                                BackgroundColor = Styles.AppColours.SELREFENOrange,
                                BorderColor = Styles.AppColours.Accent,
                                CornerRadius = 10,
                                Padding = 0,
                                InputTransparent = true,
                                Content = new Label()
                                {
                                    FontSize = 12,
                                    FontFamily = "Bold",
                                    VerticalTextAlignment = TextAlignment.Center,
                                    HorizontalTextAlignment = TextAlignment.Center
                                }
                                .Bind(Label.TextProperty, nameof(DashboardViewModel.UnreadMessagesCount))
                                .TextColor(Styles.AppColours.TextColour)
                            }.Bind(VisualElement.IsVisibleProperty, nameof(DashboardViewModel.UnreadMessagesCount), convert: (int x) => x > 0)
                            .Size(20)
                            .End()
                            .Top()
                            .Margins(right: -4, left: 0, top: -4, bottom: 0)
                        }
                    }
                    .Bind(VisualElement.IsVisibleProperty, nameof(DashboardViewModel.MessagesCount), convert: (int x) => x > 0)
                    .Bottom()
                    .Right()
                    .RowSpan(2)
                }
            };
        }

        /// <summary>
        /// Stacks the scroll view, the loading placeholder and the error label in a single grid
        /// cell. Their visibility decides which one is seen.
        /// </summary>
        private View GetMainContentGrid()
        {
            var mainContent = new Grid()
            {
                Children =
                {
                    new ScrollView()
                    {
                        // The accent background and the 80-unit top padding hold until the
                        // header's height is known. The header-height subscription then resets the
                        // padding.
                        BackgroundColor = Styles.AppColours.Accent,
                        Padding = new Thickness(0, 80, 0, 0),
                        Content = new Grid()
                        {
                            RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Star), 
                            RowSpacing = 0,
                            Children =
                            {
                                new ContentView().Assign(out OffersContentView),

                                _dashboardContentStackFactory(ViewModel.NavigationService)
                                    .Row(1)
                                    .Assign(out MainDashboardContent),
                            }
                        }.Assign(out DashboardAndOffersContentGrid),
                    }.Assign(out MainContentScrollView),
                    new StackLayout()
                    {
                        Spacing = 12,
                        Children = {
                            new Label() {
                                // This placeholder is separate from the header's LoadingIndicator.
                                // It covers only the first load, while no data exists yet.
                                Text = "Loading your personal dashboard",
                            }
                            .TextColor(Styles.AppColours.Accent)
                            .FontSize(18)
                            .TextCenterHorizontal(),
                            new ActivityIndicator()
                            {
                                IsRunning = true,
                                Color = Styles.AppColours.Accent
                            }
                        }
                    }
                    .Center()
                    .Assign(out StackLayout loadingPlaceholder),
                    FormHelpers.ErrorLabel("retrieve your braraRen dashboard").Assign(out ErrorContent)
                }
            }.FillExpand().Assign(out MainContentGrid);

            // Visible while Data is null and State is not Error. A first fetch in progress shows
            // it, and a failed first fetch hides it so the error label shows. Once data exists,
            // later fetches never bring it back.
            this.WhenAnyValue(x => x.ViewModel.Data, x => x.ViewModel.State,
                    (data, state) => data == null && state != ScreenState.Error)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(visible => loadingPlaceholder.IsVisible = visible)
                .DisposeWith(Disposables);

            // Outside Android, pull-to-refresh comes from the ScrollY threshold subscription in
            // the constructor. On Android a RefreshView wraps the grid and runs FetchCommand
            // instead.
            if (!IsAndroid) return mainContent;
            
            return new RefreshView
            {
                Content = mainContent,
                Command = ViewModel.FetchCommand
            };
        }

        /// <summary>
        /// Null data is ignored, so an empty response leaves the current content in place.
        /// </summary>
        public async Task OnData(GetAppDashboardResponse data)
        {
            if (data == null) return;
            
            ((VisualElement) MainHeaderView).FadeTo(1, 250);
            // The header fade is not awaited, and this short delay lets it begin before the
            // heavier merge. Width and Height are copied after the delay so the content stack lays
            // out against the page's current size.
            await Task.Delay(TimeSpan.FromSeconds(0.1));
            MainDashboardContent.Context.Width = Width;
            MainDashboardContent.Context.Height = Height;
            // Content is merged into the existing stack rather than replaced.
            await MainDashboardContent.MergeContent(data);

            // When UserProfile is null the concatenation gives just "Hi ".
            Extensions.LabelExtensions.TransitionChangedLabels((HiLabel, "Hi " + ViewModel.UserProfile?.Metadata.GivenName));
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including each return to this tab, and is not awaited, so
            // the page shows without waiting for it.
            ViewModel.ProcessPendingNotificationRequest().FireAndForgetSafeAsync();
        }
    }
}
