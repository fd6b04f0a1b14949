/*
 * Abstract page shell: a white header holding a corner image, a transparent back button and a
 * title/description grid sits above a content slot. The constructor builds a four-row grid and
 * captures the back button, header grid and inner content view into fields through Assign. The
 * header and Content properties read and write through those fields, so they work only after
 * construction. Subclasses fill the middle row by setting Content.
 */
using System.Reactive.Disposables;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Header;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Page
{
    using ContentView = Xamarin.Forms.ContentView;
    public abstract class SelrefenFramePage<TViewModel>
        : BasePage<TViewModel>
        where TViewModel : ViewModelBase
    {
        private ContentView _innerContentView;
        private BackButton _backButtonView;
        private SelrefenDebugHeaderGrid _headerGrid;

        public View OuterContent => base.Content;
        /// <summary>
        /// This hides the page's own Content. Through this type it reaches the inner slot, while
        /// code holding a base-type reference reaches the outer grid, which OuterContent also
        /// exposes.
        /// </summary>
        public View Content
        {
            get => _innerContentView.Content;
            set => _innerContentView.Content = value;
        }

        public string HeaderTitle
        {
            get => _headerGrid.TitleLabel.Text;
            set => _headerGrid.TitleLabel.Text = value;
        }

        public TextAlignment HeaderTextAlignment
        {
            get => _headerGrid.TitleLabel.HorizontalTextAlignment;
            set => _headerGrid.TitleLabel.HorizontalTextAlignment = value;
        }

        public Thickness HeaderMargin
        {
            get => _headerGrid.TitleLabel.Margin;
            set => _headerGrid.TitleLabel.Margin = value;
        }

        public string HeaderSubtitle
        {
            get => _headerGrid.DescriptionLabel.Text;
            set => _headerGrid.DescriptionLabel.Text = value;
        }

        /// <summary>
        /// The button starts at opacity 0, so subclasses reveal it through this property. Setting
        /// the property only replaces the field; it does not change the button already placed in
        /// the header.
        /// </summary>
        public BackButton BackButtonView
        {
            get => _backButtonView;
            set => _backButtonView = value;
        }

        /// <summary>
        /// This colours the outer grid and replaces the app background colour set in the
        /// constructor.
        /// </summary>
        public Color ContentBackgroundColour
        {
            get => base.Content.BackgroundColor;
            set => base.Content.BackgroundColor = value;
        }

        public SelrefenFramePage(TViewModel viewModel, IStyles styles)
            : base(viewModel, styles)
        {
            // The rows are an auto-sized header, a star content row taking the remaining height,
            // an empty auto row, and a fixed row as tall as the last known bottom safe-area inset.
            // Only the first two rows hold children.
            base.Content = new Grid
            {
                BackgroundColor = Styles.AppColours.BackgroundColour,
                RowSpacing = 0,
                RowDefinitions = Rows.Define(
                    GridLength.Auto,
                    GridLength.Star,
                    GridLength.Auto,
                    LastKnownSafeAreaInsets.Bottom),
                Children = {
                    Header().Row(0),
                    ContentArea().Row(1)
                }
            };
        }

        private Grid Header()
        {
            // The BoxView paints the header white beneath the corner image. The stack's top
            // margin, equal to the top safe-area inset, keeps the back button and titles below the
            // status bar.
            return new Grid
            {
                Children =
                {
                    new BoxView {BackgroundColor = Color.White}.FillExpand(),
                    new SelrefenImageCornerGrid(),
                    new StackLayout
                    {
                        Spacing = 0,
                        Children = {
                            new BackButton {Opacity = 0}.Padding(20,0).Left().Assign(out _backButtonView),
                            new SelrefenDebugHeaderGrid().Assign(out _headerGrid)
                        }
                    }.Margins(0, BasePage.LastKnownSafeAreaTopInset, 0, 0)
                }
            }
            .Padding(new Thickness(0, 0, 0, 0));
        }

        private ContentView ContentArea()
        {
            // The outer view stretches to fill row 1; the inner view is the slot that Content
            // swaps.
            return new ContentView
            {
                Content = new ContentView().Assign(out _innerContentView)
            }
            .FillVertical()
            .FillHorizontal()
            .Margin(new Thickness(0, 0, 0, 0));
         }
    }
}
