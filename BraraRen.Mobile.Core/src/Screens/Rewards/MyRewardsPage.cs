/*
 * Builds a rewards screen with a balance header, a selector bar of mode labels, and a scrolling
 * grid that stacks the offers, activity history and setup views in one cell, with an error label
 * sharing that row. Loading, error and main content are handed to a ScreenStateManager through the
 * explicit IScreenStateView members, while the header balances bind to the view model's State.
 * Changes to the view model's Mode call ChangeSelectionOnTap, which restyles the selector labels,
 * fades and toggles the content views, and scrolls back to the top. The constructor builds content
 * before bindings and the state manager, because both read fields that SetContent assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using BraraRen.DTO.Rewards;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Rewards;

public class MyRewardsPage : SelrefenDetailPage<MyRewardsViewModel>, IScreenStateView<CustomerLoyaltyProgramDTO>
{
    /// <summary>
    /// The grid inside the scroll view, not the scroll view itself; the error label sits beside it
    /// in row 2 of the outer grid.
    /// </summary>
    private View MainContent;
    /// <summary>
    /// The balance row, which ChangeSelectionOnTap hides only for the NotSetup mode.
    /// </summary>
    private View BalanceContent;
    private View ErrorContent;
    /// <summary>
    /// These three views start with IsVisible false and are shown only by ChangeSelectionOnTap, one
    /// at a time.
    /// </summary>
    private View OffersContent;
    private View HistoryContent;
    private View SetupContent;
    /// <summary>
    /// Holds the labels Offers, Activities and Not Setup in that order, which SetBindings relies on
    /// when it picks the first or last label.
    /// </summary>
    private StackLayout RewardsModeSelectorBar;
    /// <summary>
    /// The selector row, visible only while State is Success and faded out while Mode is NotSetup.
    /// </summary>
    private View HeaderGrid;
    /// <summary>
    /// Kept so each mode change can reset the scroll position to the top.
    /// </summary>
    private ScrollView MainContentScrollView;

    protected override bool ExpectedPresentationIsTabbedHint => true;

    /// <summary>
    /// Exposes the private fields to the state manager without making them public members of the
    /// page.
    /// </summary>
    View IScreenStateView<CustomerLoyaltyProgramDTO>.MainContent => MainContent;
    View IScreenStateView<CustomerLoyaltyProgramDTO>.ErrorContent => ErrorContent;
    /// <summary>
    /// Loading uses the BusyIndicator inherited from the base page.
    /// </summary>
    ActivityIndicator IScreenStateView<CustomerLoyaltyProgramDTO>.LoadingContent => BusyIndicator;

    public ScreenStateManager<CustomerLoyaltyProgramDTO> ScreenStateManager { get; set; }

    public MyRewardsPage(MyRewardsViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        SetHeaderStyle(SelrefenDetailPageHeaderStyle.CompactWithRightContent, "Rewards Plus");
        // SetContent must run before SetBindings, since WhenAnyValue emits the current Mode as
        // soon as it is subscribed and the handlers dereference HeaderGrid and
        // RewardsModeSelectorBar.
        SetContent();
        SetBindings();

        // The base page's Disposables is passed in so the manager's subscriptions share the page's
        // lifetime.
        ScreenStateManager = new ScreenStateManager<CustomerLoyaltyProgramDTO>(this, viewModel, Disposables)
        {
            AlwaysShowMainContent = false
        };
    }

    private void SetBindings()
    {
        // Maps each Mode to a flag for NotSetup, fading the selector row to 0 for NotSetup and
        // back to 1 for any other mode.
        this.WhenAnyValue(x => x.ViewModel.Mode)
           .Select(x => x == RewardsScreenMode.NotSetup)
           .Subscribe(x =>
            {
                HeaderGrid.FadeTo(x ? 0 : 1);
                // The last label in the bar is the hidden "Not Setup" option, so this depends on
                // the order of children in RewardsModeSelector. The first subscription fires on
                // every Mode value, but this call runs only for NotSetup.
                if (x)
                    ChangeSelectionOnTap(RewardsModeSelectorBar.Children.OfType<Label>().Last(), RewardsScreenMode.NotSetup);
            });

        // For Offers or History, the first label in the bar is passed together with the actual
        // mode, and the mode decides which content view is shown.
        this.WhenAnyValue(x => x.ViewModel.Mode)
           .Where(x => x != RewardsScreenMode.NotSetup)
           .Subscribe(x =>
            {
                ChangeSelectionOnTap(RewardsModeSelectorBar.Children.OfType<Label>().First(), x);
            });
    }

    private void SetContent()
    {
        // Three rows: the balance header sized to fit, a 55-unit selector bar, and the rest for
        // content. With N2, 1234.5 points shows as "1,234.50 pts" under an English culture, and a
        // null balance shows blank dollars.
        Content = new Grid()
        {
            RowSpacing = 0,
            RowDefinitions = Rows.Define(Auto, 55, Star),
            Children =
            {
                new Grid()
                {
                    // An auto-width card button, then two equal columns for points and dollars,
                    // each swapping a spinner and a label by opacity on Fetching versus Success.
                    BackgroundColor = Color.White,
                    ColumnDefinitions = Columns.Define(Auto, Star, Star),
                    Children =
                    {
                        new Frame
                        {
                            // A 40-unit frame with corner radius 20 renders as a circle, and
                            // tapping it runs ViewRewardsCardCommand.
                            Padding = 0,
                            HasShadow = false,
                            BackgroundColor = Styles.AppColours.BackgroundColour,
                            CornerRadius = 20,
                            BorderColor = Color.Transparent,
                            Content = new CachedImage{Source=Images.Card}.Center()
                        }
                        .Center()
                        .Size(40)
                        .WithNativeTouchEffect(ViewModel.ViewRewardsCardCommand),

                        new StackLayout
                        {
                            Spacing=2,
                            Children =
                            {
                                new Label{ FontSize=12, FontFamily=Fonts.Regular, TextColor=Styles.AppColours.GreyBlue, Text = "Rewards balance"}.Center(),
                                new StackLayout
                                      {
                                          Orientation=StackOrientation.Horizontal,
                                          Children =
                                          {
                                              new CachedImage{Source=Images.RibbonSimple}.Size(20).Center(),
                                              new Grid()
                                              {
                                                  Children =
                                                  {
                                                      new ActivityIndicator{IsRunning=true, Color=Styles.AppColours.TextColour}.Bind(VisualElement.OpacityProperty, "State", convert: (ScreenState x) => x == ScreenState.Fetching ? 1 : 0)
                                                          .Size(30).Center(),
                                                      new Label{FontFamily=Fonts.Semibold, FontSize=18, TextColor=Styles.AppColours.TextColour}
                                                          .Bind(VisualElement.OpacityProperty, "State", convert: (ScreenState x) => x == ScreenState.Success ? 1 : 0)
                                                          .Bind(nameof(ViewModel.RewardsPoints), convert: (decimal? x) => $"{x:N2} pts")
                                                  }
                                              }
                                          }
                                      }
                                      .Center()
                            }
                        }.Center().Column(1),

                        new StackLayout
                        {
                            Spacing=2,
                            Children =
                            {
                                new Label{ FontSize=12, FontFamily=Fonts.Regular, TextColor=Styles.AppColours.GreyBlue, Text = "Redeemable in-store"}.Center(),
                                new StackLayout
                                      {
                                          Orientation=StackOrientation.Horizontal,
                                          Children =
                                          {
                                              new CachedImage{Source=Images.Wallet}.Size(20).Center(),
                                              new Grid()
                                              {
                                                  Children =
                                                  {
                                                      new ActivityIndicator{IsRunning=true, Color=Styles.AppColours.TextColour}.Bind(VisualElement.OpacityProperty, "State", convert: (ScreenState x) => x == ScreenState.Fetching ? 1 : 0)
                                                          .Size(30).Center(),
                                                      new Label{FontFamily=Fonts.Semibold, FontSize=18, TextColor=Styles.AppColours.TextColour}
                                                          .Bind(VisualElement.OpacityProperty, "State", convert: (ScreenState x) => x == ScreenState.Success ? 1 : 0)
                                                          .Bind(nameof(ViewModel.RewardsDollars), convert: (decimal? x) => x?.ToDollarCurrencyString() ?? "")
                                                  }
                                              }
                                          }
                                      }
                                      .Center()
                            }
                        }.Center().Column(2)
                    }
                }.Padding(16).Row(0).Assign(out BalanceContent),
                new Grid
                    {
                        BackgroundColor = Color.White,
                        Children =
                        {
                            new BoxView{BackgroundColor=Styles.AppColours.BackgroundColour}.Top().Height(1).FillHorizontal(),
                            RewardsModeSelector().CenterVertical().Assign(out RewardsModeSelectorBar)
                        }
                    }.Row(1)
                    .Bind(VisualElement.IsVisibleProperty, "State", convert: (ScreenState x) => x == ScreenState.Success)
                    .Assign(out HeaderGrid),
                new ScrollView
                {
                    Content = new Grid
                    {
                        Children =
                        {
                            new RewardsOffersContentView(ViewModel, Styles){IsVisible = false}
                                .Assign(out OffersContent),
                            new RewardsTransactionHistoryContentView(ViewModel, Styles){IsVisible = false}
                                .Assign(out HistoryContent),
                            new RewardsSetupContentView(ViewModel, Styles){IsVisible = false}
                                .Assign(out SetupContent)
                        }
                    }.Assign(out MainContent)
                }.Assign(out MainContentScrollView).Row(2),
                FormHelpers.ErrorLabel("retrieve your Rewards information").Center().Row(2).Assign(out ErrorContent),
            }
        }.Fill();
    }

    /// <summary>
    /// Builds one selector label; the selected flag picks the accent colour and underline, and
    /// otherwise grey with no decoration.
    /// </summary>
    private Label RewardsOption(string title, bool selected) =>
        new Label
        {
            Text = title,
            FontSize = 16,
            FontFamily = selected ? Fonts.Semibold : Fonts.Semibold,
            TextColor = selected ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb,
            TextDecorations = selected ? TextDecorations.Underline : TextDecorations.None,
            VerticalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Center
        };

    /// <summary>
    /// Each label's tap command calls ChangeSelectionOnTap with its own mode. Offers starts
    /// selected, and Not Setup is hidden, so it is reached only through the Mode binding.
    /// </summary>
    private StackLayout RewardsModeSelector() =>
        new StackLayout
        {
            BackgroundColor = Color.White,
            Spacing = 16,
            Orientation = StackOrientation.Horizontal,
            Children =
            {
                RewardsOption("Offers", true).Invoke(x => x.TapGesture(gr => gr.Command = new Command(() => ChangeSelectionOnTap(x, RewardsScreenMode.Offers)))),
                RewardsOption("Activities", false).Invoke(x => x.TapGesture(gr => gr.Command = new Command(() => ChangeSelectionOnTap(x, RewardsScreenMode.History)))),
                RewardsOption("Not Setup", false).Invoke(x => x.TapGesture(gr => gr.Command = new Command(() => ChangeSelectionOnTap(x, RewardsScreenMode.NotSetup))))
                    .Invoke(x => x.IsVisible = false)
            }
        }
        .FillExpandHorizontal().Paddings(25, 0, 24, 5);

    /// <summary>
    /// Runs in two phases: first the unselected labels and the fade-outs run together and are
    /// awaited, then visibility is switched, the scroll resets, and the selected label and fade-ins
    /// start without being awaited.
    /// </summary>
    private async void ChangeSelectionOnTap(Label selected, RewardsScreenMode mode)
    {
        // Requires the label to be a direct child of a StackLayout, since the parent is cast to
        // reach its sibling labels.
        var children = ((StackLayout) selected.Parent).Children.OfType<Label>().ToList();
        var others = children.Where(x => x != selected);
        var selectedLabels = children.Where(x => x == selected);

        // Animations in the first list run before the visibility switch, and those in the delayed
        // list run after it.
        var animations = new List<Func<Task>>();
        var delayedAnimations = new List<Func<Task>>();

        // For example, Offers fades History and Setup to 0 over 150 ms, then fades Offers to 1
        // once it is visible.
        if (mode == RewardsScreenMode.Offers)
        {
            animations.Add(() => HistoryContent.FadeTo(0, 150));
            animations.Add(() => SetupContent.FadeTo(0, 150));
            delayedAnimations.Add(() => OffersContent.FadeTo(1, 150));
        }
        else if (mode == RewardsScreenMode.History)
        {
            delayedAnimations.Add(() => HistoryContent.FadeTo(1, 150));
            animations.Add(() => SetupContent.FadeTo(0, 150));
            animations.Add(() => OffersContent.FadeTo(0, 150));
        }
        else if (mode == RewardsScreenMode.NotSetup)
        {
            animations.Add(() => HistoryContent.FadeTo(1, 150));
            animations.Add(() => OffersContent.FadeTo(0, 150));
            delayedAnimations.Add(() => SetupContent.FadeTo(1, 150));
        }

        // Every label in others differs from selected, so each one animates from the selected
        // label's current colour to GreyWeb and loses its underline, alongside the first-phase
        // fades.
        await Task.WhenAll(others.Select(async label =>
          {
              var color = selected == label ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb;

              label.TextDecorations = selected == label ? TextDecorations.Underline : TextDecorations.None;
              return await label.ColorTo(selected.TextColor, color, c => label.TextColor = c);
          })
          .Concat(animations.Select(x => x())));

        // Runs only after the first phase completes. InputTransparent mirrors visibility so the
        // stacked views that are hidden do not take touches meant for the visible one.
        BalanceContent.IsVisible = mode != RewardsScreenMode.NotSetup;
        OffersContent.IsVisible = mode == RewardsScreenMode.Offers;
        OffersContent.InputTransparent = !OffersContent.IsVisible;
        HistoryContent.IsVisible = mode == RewardsScreenMode.History;
        HistoryContent.InputTransparent = !HistoryContent.IsVisible;
        SetupContent.IsVisible = mode == RewardsScreenMode.NotSetup;
        SetupContent.InputTransparent = !SetupContent.IsVisible;

        // Resets without animation so the newly shown view starts at its top rather than at the
        // previous view's offset.
        await MainContentScrollView.ScrollToAsync(0, 0, false);

        // The result is discarded, so the method returns while the selected label animates to
        // Accent with an underline and the delayed fade-ins play.
        _ = Task.WhenAll(selectedLabels.Select(async label =>
                                  {
                                      var color = selected == label ? Styles.AppColours.Accent : Styles.AppColours.GreyWeb;

                                      label.TextDecorations = selected == label ? TextDecorations.Underline : TextDecorations.None;
                                      return await label.ColorTo(selected.TextColor, color, c => label.TextColor = c);
                                  })
                              .Concat(delayedAnimations.Select(x => x())));
    }

    /// <summary>
    /// Does no per-data work here; the header values come from the bindings to RewardsPoints,
    /// RewardsDollars and State.
    /// </summary>
    public async Task OnData(CustomerLoyaltyProgramDTO data)
    {
    }
}
