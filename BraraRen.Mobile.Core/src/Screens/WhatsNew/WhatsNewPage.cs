/*
 * Shows a "What's New" screen that presents one feature from a feature set at a time. The
 * constructor builds three alternative views and hands the page to a ScreenStateManager, which
 * reads them back through the IScreenStateView members: a feature carousel, an error label and a
 * spinner. Bindings then watch the view model. The size of the feature set sets the indicator dot
 * count, and every new current feature runs a fade-out, content swap and fade-in transition. The
 * previous and next buttons send -1 or +1 to the view model's seek command. The transition reads
 * CurrentFeatureIndex, CanGoBack and CanGoForward back from the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using FFImageLoading.Forms;
using BraraRen.DTO.NewFeatures;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Converters;
using BraraRen.Mobile.Core.Screens.Abstractions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.TokenLookup;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using FormattedStringExtensions = BraraRen.Mobile.Core.Extensions.FormattedStringExtensions;

namespace BraraRen.Mobile.Core.Screens.WhatsNew;

public class WhatsNewPage : MinimalPrimaryPage<WhatsNewViewModel>, IScreenStateView<NewFeatureSetDTO>
{
    /// <summary>
    /// These three views are assigned through Assign(out ...) while SetContent builds the layout,
    /// and the explicit interface properties below expose them to the screen state manager.
    /// </summary>
    public View MainContent;
    public View ErrorContent;
    public ActivityIndicator LoadingContent;

    public Button PreviousFeatureButton;
    public Button NextFeatureButton;
    public IndicatorView IndicatorView;

    public Label TitleLabel;
    public Label IntroLabel;
    public Label ConclusionLabel;
    public StackLayout BulletPointsLayout;

    public CachedImage Image;
    private BoxView ImageBackground;
    public ScreenStateManager<NewFeatureSetDTO> ScreenStateManager { get; set; }
    View? IScreenStateView<NewFeatureSetDTO>.MainContent => MainContent;
    View? IScreenStateView<NewFeatureSetDTO>.ErrorContent => ErrorContent;
    ActivityIndicator? IScreenStateView<NewFeatureSetDTO>.LoadingContent => LoadingContent;


    public WhatsNewPage(WhatsNewViewModel viewModel, IStyles styles) : base(viewModel, styles, true)
    {
        // The manager is created before SetContent runs, so the three views are still null here;
        // it receives the page itself and reaches them through the interface properties.
        ScreenStateManager = new ScreenStateManager<NewFeatureSetDTO>(this, viewModel, ViewModel.Disposables)
        {
            AlwaysShowMainContent = false
        };

        HeaderBackgroundColour = Styles.AppColours.BackgroundColour;
        HeaderTextColour = Styles.AppColours.Primary;
        HeaderTitle = "What's New";

        BackButtonView.IsVisible = true;
        BackButtonView.SetGlyph("close");
        BackButtonView.SetTextColour(styles.AppColours.Primary);
        BackButtonView.Command = ViewModel.PopCommand;

        // Column(0, 3) puts the title in column 0 spanning three columns, so centring happens
        // across the whole header rather than one cell.
        PageNameLabel.CenterHorizontal().TextCenter().Column(0, 3);

        // SetContent must run before SetBindings, because the subscriptions write to IndicatorView
        // and the labels; a value already present when a subscription starts would otherwise reach
        // fields that are still null.
        SetContent();
        SetBindings();
    }

    private void SetBindings()
    {
        // Keeps the dot count equal to the feature count; for example, a set of 4 features gives 4
        // dots.
        this.WhenAnyValue(x=>x.ViewModel.Data)
            .WhereNotNull()
            .Subscribe(x =>
            {
                IndicatorView.Count = x.Features.Count;
            });

        // SelectMany merges the tasks, so a newly selected feature starts its transition without
        // waiting for or cancelling one that is still running.
        this.WhenAnyValue(x=>x.ViewModel.CurrentFeature)
            .WhereNotNull()
            .SelectMany(TransitionFeature)
            .Subscribe()
            .DisposeWith(ViewModel.Disposables);
    }

    /// <summary>
    /// Returns Unit rather than plain Task so that it fits SelectMany's task-returning overload.
    /// </summary>
    public async Task<Unit> TransitionFeature(NewFeatureDTO feature)
    {
        // All five views fade out together over 250 ms, and the content is swapped only after
        // every one of them is invisible.
        await Task.WhenAll((IEnumerable<Task<bool>>)[
                TitleLabel.FadeTo(0,250, Easing.CubicIn),
                IntroLabel.FadeTo(0,250, Easing.CubicIn),
                ConclusionLabel.FadeTo(0,250, Easing.CubicIn),
                BulletPointsLayout.FadeTo(0,250, Easing.CubicIn),
                Image.FadeTo(0,250, Easing.CubicIn),
        ]);

        IndicatorView.Position = ViewModel.CurrentFeatureIndex;
        // The image starts 50 units lower so that the TranslateTo further down slides it up into
        // place.
        Image.TranslationY = 50;
        Image.Source = feature.Image.ImageUrl;

        TitleLabel.Text = feature.Title;

        // A null introduction becomes an empty string, and the font size is truncated to an int
        // (16.0 gives 16).
        IntroLabel.FormattedText = FormattedStringExtensions.ToFormattedStringFromMarkdownString(
            feature.Content.Introduction ?? "",
            (int) IntroLabel.FontSize);

        // This label is sized from IntroLabel's font size, which matches the 16 set on
        // ConclusionLabel in the layout.
        ConclusionLabel.FormattedText = FormattedStringExtensions.ToFormattedStringFromMarkdownString(
            feature.Content.Conclusion ?? "",
            (int) IntroLabel.FontSize);

        // Without clearing, bullet rows from earlier features would pile up under each new one.
        BulletPointsLayout.Children.Clear();

        // Each bullet becomes a horizontal row: a 20-wide centred "•" label, then the markdown
        // text at size 16. An empty list hides the layout so that its vertical margin of 20 leaves
        // no gap.
        if (feature.Content.BulletPoints.Any())
        {
            BulletPointsLayout.IsVisible = true;
            BulletPointsLayout.Children.AddRange(feature.Content.BulletPoints.Select(x =>
                new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new Label {Text = "•", FontSize = 16}.TextCenterHorizontal().Width(20),
                        new Label {FormattedText = FormattedStringExtensions.ToFormattedStringFromMarkdownString(x, 16)}
                    }
                }));
        }
        else
        {
            BulletPointsLayout.IsVisible = false;
        }

        // These fades are not awaited, so they run alongside the fade-in; a button fades to 0 when
        // the view model says there is nowhere to move in that direction.
        PreviousFeatureButton.FadeTo(ViewModel.CanGoBack ? 1 : 0, 200);
        NextFeatureButton.FadeTo(ViewModel.CanGoForward ? 1 : 0, 200);

        // Passes the current colour, the colour resolved from the feature's style string, and a
        // setter that writes each colour back to the box behind the image; the result is not
        // awaited.
        ImageBackground.ColorTo(ImageBackground.BackgroundColor,
            StyleColourResolver.Instance.ColorForString(feature.Style.BackgroundColor),
            c => ImageBackground.BackgroundColor = c);
        // The 500 ms slide is not awaited, so it is still moving for about 250 ms after the
        // fade-in completes and the method returns.
        Image.TranslateTo(0, 0, 500, Easing.CubicOut);

        await Task.WhenAll((IEnumerable<Task<bool>>)[
                TitleLabel.FadeTo(1,250, Easing.CubicOut),
                IntroLabel.FadeTo(1,250, Easing.CubicOut),
                ConclusionLabel.FadeTo(1,250, Easing.CubicOut),
                BulletPointsLayout.FadeTo(1,250, Easing.CubicOut),
                Image.FadeTo(1,250, Easing.CubicOut),
        ]);

        return Unit.Default;
    }

    /// <summary>
    /// All three children share the single cell of the grid and overlap; which one is visible is
    /// left to the screen state manager.
    /// </summary>
    private void SetContent()
    {
        var grid = new Grid
        {
            Children =
            {
                GetFeatureCarousel().Assign(out MainContent).FillExpand(),
                FormHelpers.ErrorLabel("retrieve information about what's new")
                    .Assign(out ErrorContent),
                new ActivityIndicator
                {
                    IsRunning = true, TranslationY = -40d
                }.Center().Assign(out LoadingContent)
            }
        }.Fill();

        Content = grid;
    }

    /// <summary>
    /// The outer row 0 is Auto and holds the colour box and image on top of each other, so the
    /// image's height sets that band. The white panel fills row 1. In the inner grid the scroll
    /// view spans rows 0–1 and the button bar sits in row 1. On Android the bar also covers row 2,
    /// which otherwise holds a 10-high spacer.
    /// </summary>
    private View GetFeatureCarousel()
    {
        return new Grid
        {
            RowDefinitions = Rows.Define(Auto, Star),
            RowSpacing = 0,
            Children =
            {
                new BoxView()
                    .Fill()
                    .Row(0)
                    .Assign(out ImageBackground),

                new CachedImageWithImageInformation
                {
                    TargetWidth = (int)BasePage.LastKnownWidth,
                    TranslationY = 0
                }.Top().Row(0).Assign(out Image),

                new Grid
                {
                    BackgroundColor = Color.White,
                    RowDefinitions = Rows.Define(Star, Auto, Auto),
                    Children =
                    {
                        new ScrollView()
                        {
                            // The trailing 30-high BoxView pads the end of the text, because the
                            // button bar overlaps the bottom of the scroll view.
                            Content = new StackLayout()
                            {
                                Padding = 20,
                                Children =
                                {
                                    new Label()
                                    {
                                        TextColor = Styles.AppColours.Accent,
                                    }.Font("Semibold", 24).Margins(0,0,0,10).Assign(out TitleLabel),

                                    new Label()
                                        .Font("Regular", 16)
                                        .Assign(out IntroLabel),

                                    new StackLayout()
                                        .Margin(0,20)
                                        .Assign(out BulletPointsLayout),

                                    new Label()
                                        .Font("Regular", 16)
                                        .Assign(out ConclusionLabel),

                                    new BoxView()
                                        .Height(30)
                                }
                            }
                        }.Fill().Row(0, 2),

                        new BoxView().Height(10).Row(2),

                        new StackLayout
                        {
                            BackgroundColor = Color.White,
                            Padding = new Thickness(20, 20/5),
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                new Button()
                                {
                                    // The caption is drawn in the fa6-solid font. BindCommand
                                    // passes -1 to SeekFeatureCommand here and +1 on the
                                    // right-hand button. The bar's padding works out to 20
                                    // horizontal and 4 (20/5) vertical.
                                    Text = "arrow-left",
                                    BackgroundColor = Color.Transparent,
                                    TextColor = Styles.AppColours.Accent
                                }.BindCommand(nameof(ViewModel.SeekFeatureCommand), parameterSource: -1).Font("fa6-solid", 18).CenterVertical().Assign(out PreviousFeatureButton),
                               
                                new IndicatorView
                                {
                                    Count = 0,
                                    IndicatorColor = Color.Gray.MultiplyAlpha(0.2),
                                }.Assign(out IndicatorView).CenterVertical().FillExpandHorizontal(),

                                new Button()
                                {
                                    Text = "arrow-right",
                                    BackgroundColor = Color.Transparent,
                                    TextColor = Styles.AppColours.Accent
                                }.BindCommand(nameof(ViewModel.SeekFeatureCommand), parameterSource: 1).Font("fa6-solid", 18).CenterVertical().Assign(out NextFeatureButton),
                            }
                        }.Row(1,IsAndroid? 2: 1),
                    }
                }.Fill().Row(1),
            }
        };
    }

    /// <summary>
    /// Does nothing with the data. The page gets the feature set through its binding on
    /// ViewModel.Data instead.
    /// </summary>
    public Task OnData(NewFeatureSetDTO data)
    {
        return Task.CompletedTask;
    }
}
