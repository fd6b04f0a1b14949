/*
 * Extensions over Prism navigation. They follow a LaunchDestination, attach and read a view-model
 * configuration callback and a header request under fixed parameter keys, switch to a tab of the
 * parent TabbedPage by page type name, and navigate from a "Page?key=value" string. Tab switching
 * and query-string navigation return failures as a NavigationResult carrying the exception instead
 * of throwing.
 */
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting.Models;

using Prism.Common;
using static Prism.Common.UriParsingHelper;

namespace BraraRen.Mobile.Core.Extensions;

public static class NavigationExtensions
{
    /// <summary>
    /// The navigation task is returned unawaited inside the outer task. Awaiting once only waits
    /// for the destination to resolve; a second await is needed to wait for the navigation itself.
    /// </summary>
    public static async Task<Task<INavigationResult?>> Navigate(
        this Task<LaunchDestination> destinationTask, INavigationService navigator, bool animated = true)
    {
        var destination = await destinationTask;
        return navigator.NavigateAsync(destination.LaunchRoute, NavParameters.ToNavigationParameters(destination.Parameters), animated: animated);
    }

    public static async Task<INavigationResult?> Navigate(
        this LaunchDestination destination, INavigationService navigator, bool animated = true)
    {
        return await navigator.NavigateAsync(destination.LaunchRoute, NavParameters.ToNavigationParameters(destination.Parameters) ?? new NavigationParameters(), animated: animated);
    }

    public static INavigationParameters WithViewModelConfiguration<TViewModel>(
        this INavigationParameters parameters,
        Func<TViewModel, Task> configure)
        where TViewModel : ViewModelBase
    {
        // Stores a wrapper typed on ViewModelBase so a reader can fetch it without knowing
        // TViewModel. The cast throws when it is invoked with a view model of another type.
        parameters.Add("ConfigureViewModel", (Func<ViewModelBase, Task>)(bvm => configure((TViewModel)bvm)));

        return parameters;
    }

    /// <summary>
    /// Returns true only when a callback was stored under "ConfigureViewModel". Null parameters
    /// give false and a null configure. The wrapper casts the IViewModel to ViewModelBase when it
    /// is called.
    /// </summary>
    public static bool HasViewModelConfiguration(
        this INavigationParameters? parameters,
        out Func<IViewModel, Task>? configure) =>
        (configure = parameters?.GetValue<Func<ViewModelBase, Task>?>("ConfigureViewModel") is { } stored
            ? (Func<IViewModel, Task>)(vm => stored((ViewModelBase)vm))
            : null) != null;

    public static INavigationParameters WithHeaderRequest(
        this INavigationParameters parameters,
        HeaderRequest request)
    {
        parameters.Add("HeaderRequest", request);

        return parameters;
    }
        
    public static bool HasHeaderRequest(
        this INavigationParameters? parameters,
        out HeaderRequest? request) =>
        (request = null) == null && parameters?.TryGetValue("HeaderRequest", out request) == true;


    /// <summary>
    /// Switches to a sibling tab by type name, without pushing a page. A child matches when its own
    /// type name equals name, or, for a NavigationPage child, when its current or root page's type
    /// name does; the first match wins.
    /// </summary>
    public static async Task<INavigationResult> SelectSelrefenTabAsync(this INavigationService navigationService, string name, INavigationParameters? parameters = null)
    {
        try
        {
            //Get the Current Page for Confirm Navigation Check
            var currentPage = ((IPageAware)navigationService).Page ?? PageUtilities.GetCurrentPage(Application.Current.MainPage);

            //Check for Confirm Navigation on the Current Page
            if (!await PageUtilities.CanNavigateAsync(currentPage, parameters))
            {
                // This and the later throws are caught below and returned as a failed
                // NavigationResult.
                throw new Exception($"IConfirmNavigation for {currentPage} returned false");
            }

            //Get the Parent TabbedPage or NavigationPage for our tabs
            Xamarin.Forms.TabbedPage? hostPage = null;
            // A TabbedPage is found only as the direct parent, or as the parent of a
            // NavigationPage that holds the current page.
            if (currentPage.Parent is Xamarin.Forms.TabbedPage tabbedPage)
            {
                hostPage = tabbedPage;
            }
            else if (currentPage.Parent is Xamarin.Forms.NavigationPage navPage
                     && navPage.Parent is Xamarin.Forms.TabbedPage tp)
            {
                hostPage = tp;
            }

            if (hostPage is null)
            {
                throw new Exception($"No parent TabbedPage could be found");
            }

            //Attempt to find the correct tab based on the name given in the navigation attempt
            string tabName = name;
            Page? targetTab = null;
            foreach (var child in hostPage.Children)
            {
                if (child.GetType().Name == tabName)
                {
                    targetTab = child;
                    break;
                }
                else if (child is Xamarin.Forms.NavigationPage navPage)
                {
                    if (navPage.CurrentPage.GetType().Name == tabName ||
                        navPage.RootPage.GetType().Name == tabName)
                    {
                        targetTab = child;
                        break;
                    }
                }
            }

            if (targetTab is null)
            {
                throw new Exception($"Could not find a Child Tab for '{name}'");
            }

            //Parse the navigation parameters for this segment as best we can
            var segmentParams = GetSegmentParameters(name, parameters);

            // Setting CurrentPage shows the tab. targetTab is then narrowed to the page inside the
            // NavigationPage so that OnNavigatedTo reaches the content page, not the wrapper.
            hostPage.CurrentPage = targetTab;
            if (targetTab is Xamarin.Forms.NavigationPage page)
            {
                targetTab = page.CurrentPage;
            }

            //Call the appropriate lifecycle methods
            PageUtilities.OnNavigatedFrom(currentPage, segmentParams);
            // The page being left gets OnNavigatedFrom before the target gets OnNavigatedTo, and
            // both receive the same segment parameters.
            PageUtilities.OnNavigatedTo(targetTab, segmentParams);
        }
        catch (Exception ex)
        {
            return new NavigationResult { Exception = ex };
        }
        return new NavigationResult { Success = true };
    }

    /// <summary>
    /// Example: "MyPage?UseModalNavigation=true&amp;MyParam=Some%20Value" navigates to "MyPage"
    /// modally, with the parameters UseModalNavigation="true" and MyParam="Some Value". The modal
    /// check is a case-insensitive substring match anywhere in name.
    /// </summary>
    public static async Task<INavigationResult> NavigateWithQueryStringAsync(this INavigationService navigationService, string name)
    {
        // Example value paramter = "MyPage?UseModalNavigation=true&MyParam=SomeValue";
        try
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));

            if (!name.Contains("?"))
                return await navigationService.NavigateAsync(name);

            var useModalNav = name.Contains("UseModalNavigation=true", StringComparison.OrdinalIgnoreCase);
            var temp = name.Split(new string[] { "?" }, StringSplitOptions.None);
            // A segment without "=" gets the key "" and its whole text as the value. Only values
            // are unescaped, and "a=b=c" keeps just "b". Duplicate keys, including two segments
            // without "=", make ToDictionary throw, which ends in the catch.
            var parts = temp[1].Split(new string[] { "&" }, StringSplitOptions.None).ToDictionary(
                s => s.Contains("=") ? s.Split(new string[] { "=" }, StringSplitOptions.None)[0] : "",
                s => Uri.UnescapeDataString(s.Contains("=") ? s.Split(new string[] { "=" }, StringSplitOptions.None)[1] : s)
            );
            var key = "";
            var value = "";
            // A keyless segment after the first is appended to the previous key's value, so
            // "q=x&y" gives q="x&y".
            for (var i = 0; i < parts.Count; i++)
            {
                if (parts.ElementAt(i).Key == "" && i > 0)
                    value += "&" + parts.ElementAt(i).Value;
                else
                {
                    key = parts.ElementAt(i).Key;
                    value = parts.ElementAt(i).Value;
                }
                parts[key] = value;
            }

            var navParams = new NavigationParameters();
            // The leftover empty-key entry is dropped here.
            foreach (var p in parts.Where((p) => !string.IsNullOrEmpty(p.Key)))
            {
                navParams.Add(p.Key, p.Value);
            }

            // Only the text before the first "?" is used as the path and only the text between the
            // first and second "?" as the query.
            return await navigationService.NavigateAsync(temp[0], navParams, useModalNav);
        }
        catch (Exception ex)
        {
            return new NavigationResult { Exception = ex };
        }
    }

}
