/*
 * Abstract page that shows a header label in row 0 and the content view passed to its constructor
 * in row 1 of one grid, and starts that view's appearing animation when the page appears. Each
 * subclass chooses the content view type, which must derive from BaseContentView.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Services.Core.LazyView;
using BraraRen.Mobile.Core.Style;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Serilog;
using BraraRen.Mobile.Core.Services.Core.DebugContent;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ContentPresentingPage;

/// <summary>
/// Page that hosts an injected content view in row 1 under a header.
/// </summary>
public abstract class GenericContentPresentingPage<TContentView> : BasePage<ContentPresentingViewModel>
    where TContentView : BaseContentView
{
    /// <summary>
    /// Setting this after construction does not change the grid, which keeps the instance added in
    /// the constructor.
    /// </summary>
    public TContentView ContentView { get; set; }
    public Grid MainGrid;
    public GenericContentPresentingPage(TContentView contentView, ContentPresentingViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        // This must come before the grid is built, because the grid's children read ContentView.
        ContentView = contentView;
        
        Content = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            },
            Children =
            {
                new Label{Text = "Content view header here"}.TextCenter().CenterHorizontal(),
                ContentView.Row(1)
            }
        }.Assign(out MainGrid);
    }
    
    /// <summary>
    /// The appearing animation is started without being awaited, so base.OnAppearing runs while it
    /// plays.
    /// </summary>
    protected override void OnAppearing()
    {
        // Views that do not implement IAnimateTransitions appear without an animation.
        if (ContentView is IAnimateTransitions contentView)
        {
            contentView.AnimateAppearing();
        }
        base.OnAppearing();
    }
    
}
