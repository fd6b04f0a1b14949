/*
 * Builds a page layout that every subclass shares: an outer grid with an accent header in row 0,
 * the subclass content in row 1, and a white box in row 3 that covers the bottom inset. The
 * constructor builds the whole tree once and uses Assign(out ...) to store the inner content view,
 * the title label, the header background, the back button and the right-hand stack in fields. The
 * public properties then read and write those controls directly, so they only work after the
 * constructor has run. Because Content is hidden by a new property, subclasses set only the inner
 * slot.
 */
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;

namespace BraraRen.Mobile.Core.Screens.Abstractions;

/// <summary>
/// Base page whose outer grid holds an accent header, the page content and a white strip that fills
/// the bottom safe area.
/// </summary>
public abstract class MinimalPrimaryPage<TViewModel> : BasePage<TViewModel> where TViewModel : class, IViewModel
{
    #region -- Page Props --

    /// <summary>
    /// Filled by Assign(out ...) inside ContentArea() while the constructor runs; Content
    /// dereferences it, so using Content before then throws a NullReferenceException.
    /// </summary>
    Xamarin.Forms.ContentView InnerContentView;

    /// <summary>
    /// Reads base.Content, which skips the hiding Content property, so this returns the whole outer
    /// grid.
    /// </summary>
    public View OuterContent { get => base.Content; }
    /// <summary>
    /// Hides Page.Content so subclasses fill the inner slot and the header stays; use OuterContent
    /// for the full grid.
    /// </summary>
    public new View Content
    {
        get { return InnerContentView.Content; }
        // Replaces only the child of the inner view, so the header and the bottom strip stay in
        // place.
        set { InnerContentView.Content = value; }
    }

    /// <summary>
    /// Assigned in Header(); it starts with empty text in white, semibold 20, centred in the middle
    /// header column.
    /// </summary>
    public Label PageNameLabel;
    public string HeaderTitle
    {
        get { return PageNameLabel.Text; }
        set { PageNameLabel.Text = value; }
    }

    public Color HeaderTextColour
    {
        get { return PageNameLabel.TextColor; }
        set { PageNameLabel.TextColor = value; }
    }

    /// <summary>
    /// The BoxView that fills the header grid. Setting HeaderBackgroundColour recolours only this
    /// box, while the header grid keeps its own accent background underneath.
    /// </summary>
    View HeaderBackground;
    public Color HeaderBackgroundColour
    {
        get { return HeaderBackground.BackgroundColor; }
        set { HeaderBackground.BackgroundColor = value; }
    }

    public BackButton BackButtonView;

    /// <summary>
    /// A horizontal stack with spacing 20 that spans all three header columns and is right-aligned,
    /// so items added to it sit at the right edge over the title column.
    /// </summary>
    public StackLayout RightNavItems;

    #endregion

    /// <summary>
    /// Row 3 is zero-height inside a tab controller, since the tab bar covers the bottom inset;
    /// otherwise it uses the last known bottom safe-area inset.
    /// </summary>
    public MinimalPrimaryPage(TViewModel viewModel, IStyles styles, bool presentedInTabController = true) : base(viewModel, styles)
    {
        // Rows are 0 header (50 on Android, 100 elsewhere), 1 content (star), 2 Auto with no
        // child, and 3 the bottom inset. For example, with presentedInTabController false and a
        // bottom inset of 34, row 3 is 34 high and shows the white box.
        base.Content = new Grid
        {
            BackgroundColor = Styles.AppColours.BackgroundColour,
            RowSpacing = 0,
            RowDefinitions = Rows.Define((IsAndroid ? 50 : 100), GridLength.Star, GridLength.Auto, (presentedInTabController ? 0 : LastKnownSafeAreaInsets.Bottom)),
            Children =
            {
                Header().Row(0),

                ContentArea().Row(1),

                new BoxView
                {
                    BackgroundColor = Xamarin.Forms.Color.White
                }.Row(3)
            }
        };
    }

    #region -- Content Area --

    /// <summary>
    /// The outer view fills both directions, and the subclass content goes in the inner view, which
    /// Content exposes.
    /// </summary>
    Xamarin.Forms.ContentView ContentArea()
    {
        return new Xamarin.Forms.ContentView
        {
            Content = new Xamarin.Forms.ContentView
            {
            }.Assign(out InnerContentView)
        }.FillVertical().FillHorizontal().Margin(new Thickness(0, 0, 0, 0));
    }
    #endregion

    #region -- Header Setup --
    /// <summary>
    /// Two layers share one cell: the background box, then a three-column grid of back button,
    /// title and right items. That grid's top margin is LastKnownSafeAreaTopInset, which pushes the
    /// items below the top inset, and it has a bottom margin of 12 except on Android.
    /// </summary>
    Grid Header()
    {
        return new Grid
        {
            BackgroundColor = Styles.AppColours.Accent,
            Children =
            {
                new BoxView
                {
                    BackgroundColor = Styles.AppColours.Accent
                }.FillExpand().Assign(out HeaderBackground),

                new Grid
                {
                    ColumnDefinitions = Columns.Define(
                        GridLength.Auto,
                        GridLength.Star,
                        GridLength.Auto),

                    TranslationY = (IsAndroid ? 18 : 4),

                    Padding = new Thickness(20, 0),

                    Children =
                    {
                        new BackButton
                        {
                            // Back button starts hidden; subclasses must make it visible, and it
                            // runs the view model's GoBackCommand.
                            IsVisible = false,
                            TranslationY = (IsAndroid ? -4 : -10),

                            Command = ViewModel.GoBackCommand

                        }.Top().Margins(0, 0, 0, -17).Assign(out BackButtonView),

                        new Label
                        {
                            Text = "",
                            CharacterSpacing = -0.1,
                            TextColor = Xamarin.Forms.Color.White
                        }.Column(1).Top().TextCenterHorizontal().CenterHorizontal().Font("Semibold", 20).Assign(out PageNameLabel),


                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 20
                        }.CenterVertical().Right().Assign(out RightNavItems).Column(0, 3)
                    }
                }.FillExpandHorizontal().Margins(0, LastKnownSafeAreaTopInset, 0, (IsAndroid ? 0 : 12))
            }
        }.Top().Padding(new Thickness(0, 0, 0, 0));
    }
    #endregion
}
