/*
 * Builds the product reviews section in code with the Xamarin Community Toolkit markup helpers. It
 * shows a sort toggle, a list with one row per review, a divider, and a pager with a loading
 * overlay. Layout and bindings both come from one method, SetContent. The constructor runs it, and
 * so does every binding-context change. Each run throws away the previous tree and builds a new
 * one against the current ProductReviewsViewModel. If the context is not of that type, the content
 * is cleared. Every other value comes from bindings, so the view model raises the property changes
 * that move the sort label, page list, page name and fetching state.
 */
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Screens.Product.Models;
using BraraRen.Mobile.Core.Style;
using System;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using static Xamarin.CommunityToolkit.Markup.LabelExtensions;
using static Xamarin.CommunityToolkit.Markup.VisualElementExtensions;
using static Xamarin.CommunityToolkit.Markup.ViewInGridExtensions;
using static Xamarin.CommunityToolkit.Markup.BindableObjectExtensions;
using static Xamarin.CommunityToolkit.Markup.ViewExtensions;
using static Xamarin.CommunityToolkit.Markup.ElementExtensions;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;

namespace BraraRen.Mobile.Core.Screens.Product.Views
{

    /// <summary>
    /// Reviews panel that takes its colours from the injected IStyles and all other data from a
    /// ProductReviewsViewModel set as BindingContext.
    /// </summary>
    public class ProductReviewsContentView : BaseContentView
    {
        /// <summary>
        /// Hides the base member with a typed cast of BindingContext. The "as" cast yields null for
        /// a missing or differently typed context, and SetContent uses that null to decide whether
        /// to build anything.
        /// </summary>
        public new ProductReviewsViewModel ViewModel => BindingContext as ProductReviewsViewModel;

        /// <summary>
        /// The styles are handed to the base class. Every colour below is then read through
        /// Styles.AppColours.
        /// </summary>
        public ProductReviewsContentView(IStyles styles)
            : base(styles)
        {
            // Builds at construction so the view is populated if a matching context is already
            // present. Otherwise Content is set to null until a context arrives.
            SetContent();
        }

        /// <summary>
        /// Runs whenever BindingContext is assigned or replaced, and rebuilds the whole visual tree
        /// for the new view model.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // Lets the base class handle the context change first, so the rebuild runs after it.
            base.OnBindingContextChanged();
            // A full rebuild is needed here because the sort frame takes ChangeReviewSortCommand
            // as a value read at build time, not through a binding. Without the rebuild, that tap
            // would stay tied to the old view model.
            SetContent();
        }

        /// <summary>
        /// Lays out a three-row grid, all rows Auto-sized with 24 units between them. Row 0 holds
        /// the "Sort by:" label at the start and the sort toggle at the end. Row 1 holds the review
        /// list and its divider. Row 2 holds the pager, aligned to the end.
        /// </summary>
        void SetContent()
        {
            // Only a ProductReviewsViewModel context gets a tree. The nameof paths below name its
            // properties, and the sort command is read from it directly.
            if(ViewModel is not null)
            {
                // A new Grid replaces any earlier content entirely. Bindings from the previous
                // tree are not reused.
                Content = new Grid()
                {
                    RowDefinitions = Rows.Define(Auto, Auto, Auto),

                    RowSpacing = 24,

                    Children =
                    {
                        new Label()
                        {
                            // The label and the sort frame have no Row call, so both sit in row 0.
                            // The label is vertically centred and the frame is pushed to the end.
                            Text = "Sort by:",
                            TextColor = Styles.AppColours.Primary
                        }
                        .Font("Semibold", 16)
                        .TextCenterVertical()
                        .CenterVertical(),

                        new Frame()
                        {
                            BorderColor = Styles.AppColours.Primary,

                            Content = new Label()
                            {
                                FormattedText = new FormattedString()
                                {
                                    Spans =
                                    {
                                        new Span()
                                        {
                                            TextColor = Styles.AppColours.Primary,
                                            FontFamily = "Regular",
                                            FontSize = 14

                                        }.Bind(
                                            Span.TextProperty,
                                            nameof(ViewModel.ReviewsSortByDisplay)),

                                        new Span()
                                        {
                                            TextColor = Styles.AppColours.Primary,
                                             FontFamily = "fa6-regular",
                                            FontSize = 16

                                        }
                                        .Bind(
                                            Span.TextProperty,
                                            nameof(ViewModel.ReviewsSortDirection),
                                            convert: (string dir) => dir == "asc" ? " \uF160" : " \uF161")
                                    }
                                }

                            }

                        }
                        .Padding(12, 6)
                        .CenterVertical()
                        .End()
                        .WithNativeTouchEffect(ViewModel.ChangeReviewSortCommand),

                        new BindableStackLayout()
                        {
                            Spacing = 12,
                            ItemsTemplate = new DataTemplate(() =>
                            {
                                // Creates one row per item in PageReviews. The string paths
                                // ReviewAuthor, ReviewRating and ReviewTitle resolve against each
                                // item, not the view model. The avatar sits in an Auto column and
                                // the rating and title fill the Star column.
                                return new Grid()
                                {
                                    ColumnDefinitions = Columns.Define(Auto, Star),
                                    ColumnSpacing = 16,
                                    Children =
                                    {
                                        new Frame()
                                        {
                                            // A 32-unit square frame with corner radius 16 draws a
                                            // circle. Its label shows the author's first
                                            // character, upper-cased with the current culture, so
                                            // "reviewer" shows "R". A null or empty author leaves
                                            // the circle blank instead of failing in Substring.
                                            BorderColor = Styles.AppColours.Accent,
                                            HasShadow = false,
                                            CornerRadius = 16,
                                            Padding = 0,
                                            Content = new Label()
                                            {
                                                TextColor = Styles.AppColours.Accent,
                                                FontFamily = "Bold",
                                                FontSize = 16
                                            }
                                            .Center()
                                            .TextCenter()
                                            .Bind(
                                                Label.TextProperty,
                                                "ReviewAuthor",
                                                convert: (string name) => string.IsNullOrEmpty(name) ? null : name.Substring(0, 1).ToUpper())
                                        }
                                        .Column(0)
                                        .Top()
                                        .CenterHorizontal()
                                        .Size(32),

                                        new StackLayout()
                                        {
                                            Spacing = 2,
                                            Children =
                                            {
                                                new ProductRatingSummaryView(
                                                    Styles,
                                                    starSize: 16,
                                                    fontSize: 14)
                                                    .Bind(
                                                        ProductRatingSummaryView.RatingProperty,
                                                        "ReviewRating"),

                                                new Label()
                                                {
                                                    FontFamily = "Regular",
                                                    FontSize = 16,
                                                }
                                                .Bind(
                                                    Label.TextProperty,
                                                    "ReviewTitle")
                                            }
                                        }
                                        .Column(1)
                                    }

                                };
                            })

                        }
                        .Row(1)
                        .FillExpandHorizontal()
                        .Bind(
                            BindableLayout.ItemsSourceProperty,
                            nameof(ViewModel.PageReviews)),

                        new BoxView()
                        {
                            BackgroundColor = Color.FromHex("D7DAD7"),
                        }
                        .Row(1)
                        .Bottom()
                        .FillHorizontal()
                        .Height(1)
                        .Margins(0, 0, 0, -15),

                        new Grid()
                        {
                            Children =
                            {
                                new StackLayout()
                                {
                                    // The pager lays out a previous chevron, the ReviewsPageName
                                    // text and a next chevron in a row 12 units apart. Each
                                    // chevron is bound to its page command and is hidden when
                                    // ReviewsPageCanDecrement or ReviewsPageCanIncrement is false.
                                    Orientation = StackOrientation.Horizontal,
                                    Spacing = 12,
                                    Children =
                                    {
                                        new ImageButton()
                                        {
                                            // Each chevron is drawn from the fa6-solid font
                                            // through a FontImageSource, with the glyph given by
                                            // name. It has a 1-unit accent border on a transparent
                                            // background, so only the outline and icon show.
                                            Source = new FontImageSource()
                                            {
                                                Color = Styles.AppColours.Accent,
                                               FontFamily = "fa6-solid",
                                                Glyph = "chevron-left",
                                                Size = 22
                                            },
                                            Padding = 5,
                                            BorderColor = Styles.AppColours.Accent,
                                            BorderWidth = 1,
                                            BackgroundColor = Color.Transparent
                                        }
                                        .Size(24)
                                        .CenterVertical()
                                        .Bind(
                                            ImageButton.CommandProperty,
                                            nameof(ViewModel.DecrementReviewsPageCommand))
                                        .Bind(
                                            IsVisibleProperty,
                                            nameof(ViewModel.ReviewsPageCanDecrement)),

                                        new Label()
                                        {
                                            TextColor = Styles.AppColours.Primary,
                                             FontFamily = "Regular",
                                            FontSize = 14
                                        }
                                        .CenterVertical()
                                        .Bind(
                                            Label.TextProperty,
                                            nameof(ViewModel.ReviewsPageName)),

                                        new ImageButton()
                                        {
                                            Source = new FontImageSource()
                                            {
                                                Color = Styles.AppColours.Accent,
                                               FontFamily = "fa6-solid",
                                                Glyph = "chevron-right",
                                                Size = 22
                                            },
                                            Padding = 5,
                                            BorderColor = Styles.AppColours.Accent,
                                            BorderWidth = 1,
                                            BackgroundColor = Color.Transparent
                                        }
                                        .Size(24)
                                        .CenterVertical()
                                        .Bind(
                                            ImageButton.CommandProperty,
                                            nameof(ViewModel.IncrementReviewsPageCommand))
                                        .Bind(
                                            IsVisibleProperty,
                                            nameof(ViewModel.ReviewsPageCanIncrement))
                                    }
                                },

                                new ContentView()
                                {
                                    IsVisible = false,
                                    BackgroundColor = Color.White.MultiplyAlpha(0.5),
                                    Content = new ActivityIndicator()
                                    {
                                        Color = Styles.AppColours.Accent,
                                        IsRunning = true
                                    }
                                    .Size(24)
                                    .Center()
                                }
                                .Fill()
                                .Bind(
                                    IsVisibleProperty,
                                    nameof(ViewModel.IsFetchingReviews))
                            }
                        }
                        .Row(2)
                        .End()

                    }
                };
            }
            else
            {
                // Clearing Content stops an earlier tree, still bound to a previous view model,
                // from staying on screen after the context is removed or changed to another type.
                Content = null;
            }
        }

        /// <summary>
        /// Builds the same review row as the ItemsTemplate in SetContent: the initial in a circle,
        /// then the rating summary and title. It uses the same string-path bindings, so it only
        /// shows data when its BindingContext is a review item. The layout lives in two places, so
        /// a change to one does not reach the other.
        /// </summary>
        object ReviewBinding()
        {
            // Returns a new Grid on every call, typed as object.
            return
                new Grid()
                {
                    ColumnDefinitions = Columns.Define(Auto, Star),
                    ColumnSpacing = 16,
                    Children =
                    {
                        new Frame()
                        {
                            // Same 32-unit circle and first-letter converter as the template. A
                            // null or empty ReviewAuthor leaves the label empty, and "reviewer"
                            // shows "R".
                            BorderColor = Styles.AppColours.Accent,
                            HasShadow = false,
                            CornerRadius = 16,
                            Padding = 0,
                            Content = new Label()
                            {
                                TextColor = Styles.AppColours.Accent,
                                FontFamily = "Bold",
                                FontSize = 16
                            }
                            .Center()
                            .TextCenter()
                            .Bind(
                                Label.TextProperty,
                                "ReviewAuthor",
                                convert: (string name) => string.IsNullOrEmpty(name) ? null : name.Substring(0, 1).ToUpper())
                        }
                        .Column(0)
                        .Top()
                        .CenterHorizontal()
                        .Size(32),

                        new StackLayout()
                        {
                            Spacing = 2,
                            Children =
                            {
                                new ProductRatingSummaryView(
                                    Styles,
                                    starSize: 16,
                                    fontSize: 14)
                                    .Bind(
                                        ProductRatingSummaryView.RatingProperty,
                                        "ReviewRating"),

                                new Label()
                                {
                                    FontFamily = "Regular",
                                    FontSize = 16,
                                }
                                .Bind(
                                    Label.TextProperty,
                                    "ReviewTitle")
                            }
                        }
                        .Column(1)
                    }

                };
        }
    }
}
