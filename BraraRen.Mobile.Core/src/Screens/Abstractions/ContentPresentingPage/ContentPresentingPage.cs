/*
 * Hosts a content view that is chosen at navigation time below a fixed header label. The
 * constructor builds a two-row grid and keeps it in MainGrid. When the page is navigated to with
 * parameters, it awaits a factory passed under "ResolveView", loads the resulting view and places
 * it in the second row. If the loaded content implements IAnimateTransitions, it then plays its
 * appearing animation.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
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

[HideFromGoto]
public class ContentPresentingPage : BasePage<ContentPresentingViewModel>
{
    /// <summary>
    /// Assigned in the constructor. Row 0 is auto-sized for the header and row 1 takes the
    /// remaining height for the embedded view.
    /// </summary>
    public Grid MainGrid;

    public ContentPresentingPage(ContentPresentingViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        Content = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            },
            Children =
            {
                new Label{Text = "Content view header here"}.TextCenter().CenterHorizontal()
            }
        }.Assign(out MainGrid);
    }

    /// <summary>
    /// This method is async void, so navigation does not wait for the view to be resolved and
    /// loaded.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);

        // With no parameters nothing is added, and the page shows only the header.
        if (!parameters.Any())
            return;

        var resolveView = parameters.GetValue<Func<Task<LazyEmbeddedContentView>>>("ResolveView");
        var view = await resolveView();
        // The view is loaded before it is added to the grid, and the animation below runs only
        // after it has been added.
        await view.LoadViewAsync();
        MainGrid.Children.Add(view.Row(1));
        
        // Only content that implements IAnimateTransitions is animated; any other content simply
        // appears.
        if (view.Content is IAnimateTransitions transitions)
        {
            await transitions.AnimateAppearing();
        }
    }
    
}
