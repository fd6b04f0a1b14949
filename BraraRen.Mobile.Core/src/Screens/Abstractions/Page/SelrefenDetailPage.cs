/*
 * Builds a detail-page shell with a coloured header above a content area. It also restyles that
 * header at runtime from a style value and title. The constructor builds the whole view tree
 * before anything else runs; Header() and ContentArea() store the views they create in fields
 * through Assign. The public properties and SetHeaderStyle then read and change those fields.
 * Style changes come either from direct SetHeaderStyle calls or from the view model's
 * HeaderRequest stream. Status-bar colour and text colour are applied through a status-bar service
 * resolved from the Prism container.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Services.Core.StatusBar;
using BraraRen.Mobile.Core.Style;
using Prism.Ioc;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Page
{
    using ContentView = Xamarin.Forms.ContentView;
    /// <summary>
    /// Subclasses supply their body through Content and may override IncludeBottomPadding and
    /// InnerBackgroundColour to change the layout.
    /// </summary>
    public abstract class SelrefenDetailPage<TViewModel> : BasePage<TViewModel> where TViewModel : class, IViewModel
    {
        /// <summary>
        /// This is read inside the base constructor, so an override runs before the subclass
        /// constructor body and cannot rely on fields that body sets.
        /// </summary>
        protected virtual bool IncludeBottomPadding => true;

        protected Grid BaseGrid;
        private ContentView InnerContentView;
        protected Label TopHeaderLabel;
        private ContentView RightHeaderContentView;
        private ContentView TopHeaderContentView;
        public BackButton TopHeaderBackButtonView;
        protected BoxView HeaderBackgroundView;
        /// <summary>
        /// Both images start hidden; only the More and MoreWithoutMy styles make them visible.
        /// </summary>
        private CachedImage StylisedMyImage, BrandPatternImage;
        protected ActivityIndicator BusyIndicator;
        private StackLayout ExpandedContentView;
        /// <summary>
        /// Nothing in this class reads or writes this field.
        /// </summary>
        private bool _didSetHeaderStyle;
        /// <summary>
        /// Holds the right-hand header view once it has been moved into a compact header. After the
        /// move RightContentView reads null, so later compact calls need this field to find the
        /// view again.
        /// </summary>
        private View _movedRightContent;

        /// <summary>
        /// This is the page's real root grid, which the Content property below hides.
        /// </summary>
        public View OuterContent => base.Content;

        /// <summary>
        /// Reads and writes the inner ContentView in grid row 1, so subclasses never replace the
        /// header by setting Content.
        /// </summary>
        public View Content
        {
            get => InnerContentView.Content;
            set => InnerContentView.Content = value;
        }

        public string HeaderTitle
        {
            get => TopHeaderLabel.Text;
            set => TopHeaderLabel.Text = value;
        }

        public View RightContentView
        {
            get => RightHeaderContentView.Content;
            set => RightHeaderContentView.Content = value;
        }

        public View TopHeaderContent
        {
            get => TopHeaderContentView.Content;
            set => TopHeaderContentView.Content = value;
        }

        /// <summary>
        /// Used only by the labels the compact styles build. TopHeaderLabel keeps its own fixed
        /// size of 24, so a change here takes effect on the next compact SetHeaderStyle call.
        /// </summary>
        public float HeaderFontSize = 24f;

        public virtual Xamarin.Forms.Color InnerBackgroundColour => Styles.AppColours.BackgroundColour;
            
        /// <summary>
        /// All fields must be assigned before anything uses them. Building base.Content runs
        /// Header() and ContentArea(), which fill every view field, and only then is TopHeaderLabel
        /// animated and the subscription set up.
        /// </summary>
        public SelrefenDetailPage(TViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            StatusBarColor = Styles.AppColours.Accent;
            // The row definitions are: an auto-sized header, the star-sized content area, an auto
            // row, and a bottom row as tall as the last known bottom safe-area inset, or 0 when
            // IncludeBottomPadding is false.
            base.Content = new Grid
            {
                BackgroundColor = InnerBackgroundColour,
                RowSpacing = 0,
                RowDefinitions =
                    Rows.Define(
                        new GridLength(100, GridUnitType.Auto),
                        Star,
                        GridLength.Auto,
                        IncludeBottomPadding ? LastKnownSafeAreaInsets.Bottom : 0),
                Children =
                {
                    Header().Row(0).Assign(out BaseGrid),
                    ContentArea().Row(1),
                }
            };

            // The label starts at opacity 0 and 300 units to the right, so these two animations
            // fade it in and slide it to x = 0 over 500 ms while its vertical offset stays the
            // same.
            TopHeaderLabel.FadeTo(1, 500);
            TopHeaderLabel.TranslateTo(0, TopHeaderLabel.TranslationY, 500, Easing.CubicOut);

            // Each non-null HeaderRequest restyles the header. A null Title keeps the title
            // currently shown in TopHeaderLabel. The subscription is disposed together with the
            // page's Disposables.
            this.WhenAnyValue(x => x.ViewModel.HeaderRequest)
                    .Where(x => x != null)
                    .Do(x =>
                    {
                        SetHeaderStyle(x.Style, x.Title ?? HeaderTitle);
                    })
                    .Subscribe(x => { })
                    .DisposeWith(Disposables);
        }

        private ContentView ContentArea()
        {
            return new ContentView
            {
                Content = new ContentView().Assign(out InnerContentView),
            }.FillVertical().FillHorizontal().Margin(new Thickness(0, 0, 0, 0));
        }

        /// <summary>
        /// All children share one grid cell and are stacked in layers. The accent BoxView fills the
        /// cell behind everything, the pattern image is pinned top-right, and the column with the
        /// back-button row and the title row sits on top. Both the image and the column are pushed
        /// down by the top safe-area inset, while the background still fills the area behind the
        /// status bar.
        /// </summary>
        private Grid Header()
        {
            var grid = new Grid
            {
                Children =
                {
                    new BoxView
                    {
                        BackgroundColor = Styles.AppColours.Accent,
                    }.FillExpand().Assign(out HeaderBackgroundView),
                    
                    new CachedImage
                    {
                        Source = BraraRen.Mobile.Core.Resources.Images.Images.CornerTopRightSmall,
                        IsVisible = false,
                        Aspect = Aspect.AspectFill,
                        TranslationY = IsAndroid ? 6 : -9
                    }.Right().Margins(0, BasePage.LastKnownSafeAreaTopInset, 25, 0).Top().Right().Height(60).Assign(out BrandPatternImage),
                    new StackLayout {Orientation = StackOrientation.Vertical, Padding = new Thickness(34, 0), Spacing = 8, Children =
                    {
                        new StackLayout
                        {
                            // This row holds the back button and TopHeaderContentView. The compact
                            // styles put their title here, because they hide the lower row.
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                new BackButton {Command = this.ViewModel.GoBackCommand }.Assign(out TopHeaderBackButtonView),
                                new ContentView
                                {
                                    TranslationY = IsAndroid ? -1 : 0
                                }.FillExpandHorizontal().Assign(out TopHeaderContentView)
                            }
                        },
                    
                        new StackLayout
                        {
                            Spacing = 2,
                            Orientation = StackOrientation.Horizontal, Children =
                            {
                                new CachedImage
                                {
                                    IsVisible =  false,
                                    Source = BraraRen.Mobile.Core.Resources.Images.Images.MyStylised,
                                    TranslationY = IsAndroid ? 7 : 7,
                                    TranslationX = 2,
                                    FadeAnimationForCachedImages = true
                                }.Size(35).Right().Bottom().Assign(out StylisedMyImage),
                                
                                new Label
                                {
                                    Opacity = 0,
                                    TranslationX = 300,
                                    Text = "",
                                    FontSize = 24,
                                    FontFamily = "Semibold",
                                    CharacterSpacing = 0.2,
                                    TextColor = Color.White
                                }.Assign(out TopHeaderLabel).Top(),
                                new ActivityIndicator {IsRunning = true, Opacity = 0}.Left().CenterVertical().Margins(10, 0, 0, 0).Size(30).Assign(out BusyIndicator),
                                
                                new ContentView().Right().Assign(out RightHeaderContentView),
                            }
                        }.Top().Assign(out ExpandedContentView),
                    }}.Top().Paddings(24, 10, 24, 10).Margins(0, BasePage.LastKnownSafeAreaTopInset, 0, 0),
                }
            };

            return grid.Padding(new Thickness(0, 0, 0, 0));
        }

        /// <summary>
        /// The if blocks are separate, but a style value can match only one of them. A value
        /// matching none still runs the last statement. Each branch sets only the properties it
        /// names, and everything else keeps its state from earlier calls. For example, Default
        /// leaves BusyIndicator.IsVisible as the previous style left it, and the Top() placement
        /// that the right-content branch gives the back button is never undone.
        /// </summary>
        public void SetHeaderStyle(SelrefenDetailPageHeaderStyle style, string title = null)
        {
            // These styles use a white header with accent-coloured title text and show the brand
            // pattern. The stylised image is shown for More only.
            if(style == SelrefenDetailPageHeaderStyle.More || style == SelrefenDetailPageHeaderStyle.MoreWithoutMy)
            {
                StatusBarColor = Color.White;
                // false pairs the white status bar with dark status-bar text. The accent styles
                // below pass true.
                SetStatusBarColour(Color.White, false);
                HeaderBackgroundView.BackgroundColor = Color.White;
                TopHeaderLabel.TextColor = Styles.AppColours.Accent;
                TopHeaderLabel.Text = title;
                TopHeaderBackButtonView.SetTextColour(Styles.AppColours.Primary);
                StylisedMyImage.IsVisible = style != SelrefenDetailPageHeaderStyle.MoreWithoutMy;
                BrandPatternImage.IsVisible = true;
                TopHeaderContent = null;
                BusyIndicator.IsVisible = true;
            }
            if(style == SelrefenDetailPageHeaderStyle.Destructive)
            {
                StatusBarColor = Color.White;
                SetStatusBarColour(Color.White, false);
                HeaderBackgroundView.BackgroundColor = Xamarin.Forms.Color.White;
                TopHeaderLabel.TextColor = Styles.AppColours.SELREFENRed;
                TopHeaderLabel.Text = title;
                TopHeaderBackButtonView.SetTextColour(Styles.AppColours.Primary);
                StylisedMyImage.IsVisible = false;
                BrandPatternImage.IsVisible = false;
                TopHeaderContent = null;
            }
            if(style == SelrefenDetailPageHeaderStyle.Default)
            {
                StatusBarColor = Styles.AppColours.Accent;
                SetStatusBarColour(Styles.AppColours.Accent, true);
                HeaderBackgroundView.BackgroundColor = Styles.AppColours.Accent;
                TopHeaderLabel.TextColor = Color.White;
                TopHeaderBackButtonView.SetTextColour(Color.White);
                HeaderTitle = title;
                StylisedMyImage.IsVisible = false;
                BrandPatternImage.IsVisible = false;
                TopHeaderContent = null;
            }
            // In the compact styles, the title moves out of the large label and into a label built
            // in the back-button row. HeaderTitle is emptied, and the final statement hides the
            // lower row.
            if(style == SelrefenDetailPageHeaderStyle.Compact)
            {
                StatusBarColor = Styles.AppColours.Accent;
                SetStatusBarColour(Styles.AppColours.Accent, true);
                BusyIndicator.IsVisible = false;
                HeaderBackgroundView.BackgroundColor = Styles.AppColours.Accent;
                TopHeaderLabel.TextColor = Color.White;
                TopHeaderBackButtonView.SetTextColour(Color.White);
                HeaderTitle = "";
                TopHeaderContent = new Label
                {
                    Text = title,
                    TextColor = Color.White,
                    FontSize = HeaderFontSize,
                    FontFamily = "Semibold",
                }.CenterVertical().Left().TextLeft();
                StylisedMyImage.IsVisible = false;
                BrandPatternImage.IsVisible = false;
            }
            // Each call builds a new StackLayout for the back-button row. The busy indicator and
            // the right-hand view may still belong to their original containers or to the row
            // built by an earlier call. A Forms view can have only one parent, so both are
            // detached first, and then the right view is remembered in _movedRightContent.
            if(style == SelrefenDetailPageHeaderStyle.CompactWithRightContent || style == SelrefenDetailPageHeaderStyle.CompactWithRightContentAndBusyIndicator)
            {
                StatusBarColor = Styles.AppColours.Accent;
                SetStatusBarColour(Styles.AppColours.Accent, true);
                BusyIndicator.IsVisible = style == SelrefenDetailPageHeaderStyle.CompactWithRightContentAndBusyIndicator;
                var rightContent = RightContentView ?? _movedRightContent;
                DetachFromParent(BusyIndicator);
                DetachFromParent(rightContent);
                _movedRightContent = rightContent;
                HeaderBackgroundView.BackgroundColor = Styles.AppColours.Accent;
                TopHeaderLabel.TextColor = Color.White;
                TopHeaderBackButtonView.SetTextColour(Color.White);
                HeaderTitle = "";
                // Only the variant with the busy indicator puts BusyIndicator back into the row.
                // In the plain variant it stays detached. A missing right view is replaced by an
                // empty ContentView.
                TopHeaderContent = style != SelrefenDetailPageHeaderStyle.CompactWithRightContent
                    ? new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal, 
                        Children =
                        {
                            new Label
                            {
                                Text = title,
                                TextColor = Color.White,
                                FontSize = HeaderFontSize,
                                FontFamily = "Semibold",
                                MaxLines = 10,
                                LineBreakMode = LineBreakMode.TailTruncation
                            }.CenterVertical().Left().TextLeft().FillExpandHorizontal().Margins(0, 0, 4, 0),
                            BusyIndicator,
                            rightContent ?? new ContentView()
                        }
                    }
                    : new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal, 
                        Children =
                        {
                            new Label
                            {
                                Text = title,
                                TextColor = Color.White,
                                FontSize = HeaderFontSize,
                                FontFamily = "Semibold",
                                MaxLines = 10,
                                LineBreakMode = LineBreakMode.TailTruncation
                            }.CenterVertical().Left().TextLeft().FillExpandHorizontal().Margins(0, 0, 4, 0),
                            rightContent ?? new ContentView()
                        }
                    };
                TopHeaderBackButtonView.Top();
                StylisedMyImage.IsVisible = false;
                BrandPatternImage.IsVisible = false;
            }

            // The lower title row is visible only for More, MoreWithoutMy, Destructive and
            // Default. For example, Compact sets it hidden, and a later Default call sets it
            // visible again.
            ExpandedContentView.IsVisible = style != SelrefenDetailPageHeaderStyle.Compact && style != SelrefenDetailPageHeaderStyle.CompactWithRightContent && style != SelrefenDetailPageHeaderStyle.CompactWithRightContentAndBusyIndicator;
        }

        /// <summary>
        /// Handles two kinds of parent: a layout, from whose Children the view is removed, and a
        /// ContentView whose Content is this view, which is then cleared. A null view, or any other
        /// kind of parent, is left as it is.
        /// </summary>
        private static void DetachFromParent(View view)
        {
            if (view?.Parent is Layout<View> layout)
                layout.Children.Remove(view);
            else if (view?.Parent is ContentView contentView && contentView.Content == view)
                contentView.Content = null;
        }

        private void SetStatusBarColour(Xamarin.Forms.Color color, bool whiteText)
        {
            // The service is resolved again from the application container on every call, so this
            // depends on the Prism application being running.
            var service = Prism.PrismApplicationBase.Current.Container.Resolve<IStatusBarService>();
            service.SetStatusBarColor(color);
            service.SetStatusBarTextColor(whiteText);
        }
    }
}
