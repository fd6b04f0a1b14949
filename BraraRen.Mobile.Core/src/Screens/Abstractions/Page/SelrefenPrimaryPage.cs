/*
 * Abstract top-level page whose white header shows a corner pattern, an icon and a page-name label
 * above a content slot. The constructor lays out a four-row grid and captures the header grid,
 * header stack and label into fields so subclasses can restyle them. Content swaps the view inside
 * the inner slot. The white bottom row collapses to zero when the page is presented in a tab
 * controller; otherwise it matches the bottom safe-area inset.
 */
using System.Reactive.Disposables;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Header;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Page
{
    using ContentView = Xamarin.Forms.ContentView;
    public abstract class SelrefenPrimaryPage<TViewModel>
        : BasePage<TViewModel>
        where TViewModel : class, IViewModel
    {
        private ContentView InnerContentView;
        /// <summary>
        /// This field is never assigned in this class, so HeaderTitle reads null and ignores sets
        /// while it is unset.
        /// </summary>
        private SelrefenDebugHeaderGrid HeaderGrid;
        protected Grid HeaderContainerGrid;
        protected StackLayout HeaderStackLayout;
        /// <summary>
        /// This field is public so callers can change the page name, which starts as "Medications".
        /// </summary>
        public Label PageNameLabel;
        public View OuterContent => base.Content;
        /// <summary>
        /// This hides the page's own Content, so through this type it targets the inner slot;
        /// OuterContent returns the whole grid.
        /// </summary>
        public View Content
        {
            get => InnerContentView.Content;
            set => InnerContentView.Content = value;
        }

        public string HeaderTitle
        {
            get => HeaderGrid?.TitleLabel.Text;
            set { if (HeaderGrid != null) HeaderGrid.TitleLabel.Text = value; }
        }

        public SelrefenPrimaryPage(TViewModel viewModel, IStyles styles, bool presentedInTabController = true)
            : base(viewModel, styles)
        {
            // For example, with presentedInTabController false and a bottom inset of 34, row 3 is
            // 34 units tall and the white BoxView covers that area. With the default true, the row
            // is 0 tall and the box takes no space.
            base.Content = new Grid
            {
                BackgroundColor = Styles.AppColours.BackgroundColour,
                RowSpacing = 0,
                RowDefinitions = Rows.Define(
                    new GridLength(100, GridUnitType.Auto),
                    GridLength.Star,
                    GridLength.Auto,
                    presentedInTabController ? 0 : LastKnownSafeAreaInsets.Bottom),
                Children = {
                    Header().Row(0).Assign(out HeaderContainerGrid),
                    ContentArea().Row(1),
                    new BoxView{BackgroundColor = Color.White}.Row(3)
                }
            };
        }

        private ContentView ContentArea()
        {
            return new ContentView
            {
                Content = new ContentView().Assign(out InnerContentView)
            }
            .FillVertical()
            .FillHorizontal()
            .Margin(new Thickness(0, 0, 0, 0));
        }

        private Grid Header()
        {
            // On non-Android platforms the corner pattern is raised 15 units and given a -15
            // bottom margin; on Android neither offset applies. The text stack is shifted down 18
            // on Android and 4 elsewhere. The later Padding(34, -2) call replaces the
            // initializer's padding, leaving 34 horizontal and -2 vertical. The stack's top margin
            // equals the top safe-area inset.
            return new Grid
            {
                BackgroundColor = Color.White,
                Children =
                {
                    new BoxView {BackgroundColor = Color.White}.FillExpand().FillExpand(),
                    new SelrefenPrimaryImageCornerGrid(Images.PrimaryCornerPattern)
                        {
                            TranslationY = IsAndroid ? 0 : -15
                        }
                        .Margins(0, 0, 0, IsAndroid ? 0 : -15)
                        .Top(),
                    new StackLayout
                    {
                        TranslationY = IsAndroid ? 18 : 4,
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(34, 0),
                        Spacing = 0,
                        Children =
                        {
                            new CachedImage
                            {
                                // The icon is sized 35 by 35, aligned to the bottom of the row and
                                // moved 7 units lower.
                                Source = Images.MyStylised,
                                TranslationY = 7
                            }
                            .Size(35).Bottom(),

                            new Label{
                                Text = "Medications",
                                FontSize = 24,
                                FontFamily = "Semibold",
                                CharacterSpacing = 0.2,
                                TextColor = Styles.AppColours.Accent
                            }.Top()
                            .Assign(out PageNameLabel)
                        }
                    }.Top().Padding(34,-2).Margins(0, BasePage.LastKnownSafeAreaTopInset, 0, 0).Assign(out HeaderStackLayout)
                }
            }
            .Top()
            .Padding(new Thickness(0, 0, 0, 0));
        }
    }
}
