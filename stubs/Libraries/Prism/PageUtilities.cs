// Stand-in for Prism.Forms' PageUtilities (Prism.Common): finding the page on screen and calling
// the aware interfaces on a page and on its view model (its BindingContext).
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    public static class PageUtilities
    {
        /// <summary>The page on screen: the top modal page (or else the main page), down through NavigationPage, TabbedPage and FlyoutPage to the page they show.</summary>
        public static Page GetCurrentPage(Page mainPage)
        {
            if (mainPage == null) return null;
            var top = mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage;
            return GetDisplayedPage(top);
        }

        /// <summary>The page that is shown once the current page goes back: the page under the top modal page (modal) or under the top of the NavigationPage.</summary>
        public static Page GetOnNavigatedToTarget(Page page, Page mainPage, bool useModalNavigation)
        {
            if (useModalNavigation)
            {
                var modals = mainPage?.Navigation.ModalStack;
                if (modals == null || modals.Count == 0) return null;
                return GetDisplayedPage(modals.Count > 1 ? modals[modals.Count - 2] : mainPage);
            }

            if (!TryGetNavigationPage(page, out var navigationPage)) return null;
            var stack = navigationPage.Navigation.NavigationStack;
            return stack.Count > 1 ? GetDisplayedPage(stack[stack.Count - 2]) : null;
        }

        /// <summary>Always true: no page or view model can refuse a navigation.</summary>
        public static Task<bool> CanNavigateAsync(Page page, INavigationParameters parameters) => Task.FromResult(true);

        public static void OnNavigatedFrom(object page, INavigationParameters parameters) =>
            InvokeViewAndViewModelAction<INavigatedAware>(page, aware => aware.OnNavigatedFrom(parameters));

        public static void OnNavigatedTo(object page, INavigationParameters parameters) =>
            InvokeViewAndViewModelAction<INavigatedAware>(page, aware => aware.OnNavigatedTo(parameters));

        /// <summary>IInitializeAsync (awaited) on the page and then its view model.</summary>
        public static async Task OnInitializedAsync(object page, INavigationParameters parameters)
        {
            foreach (var target in ViewAndViewModel(page))
            {
                if (target is IInitializeAsync aware) await aware.InitializeAsync(parameters);
            }
        }

        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            foreach (var target in ViewAndViewModel(view))
            {
                if (target is T aware) action(aware);
            }
        }

        /// <summary>
        /// Destroys the pages a page holds (its NavigationPage stack from the top, its tabs), then
        /// the page and its view model (IDestructible), and clears its behaviours and BindingContext.
        /// </summary>
        public static void DestroyPage(Page page)
        {
            if (page == null) return;

            switch (page)
            {
                case NavigationPage navigationPage:
                    foreach (var child in navigationPage.Navigation.NavigationStack.Reverse().ToList()) DestroyPage(child);
                    break;
                case MultiPage<Page> multiPage:
                    foreach (var child in multiPage.Children.ToList()) DestroyPage(child);
                    break;
                case FlyoutPage flyoutPage:
                    DestroyPage(flyoutPage.Detail);
                    DestroyPage(flyoutPage.Flyout);
                    break;
            }

            InvokeViewAndViewModelAction<IDestructible>(page, destructible => destructible.Destroy());
            page.Behaviors.Clear();
            page.BindingContext = null;
        }

        /// <summary>The page shown by a container page (NavigationPage, TabbedPage, FlyoutPage), or the page itself.</summary>
        internal static Page GetDisplayedPage(Page page)
        {
            while (true)
            {
                var shown = page switch
                {
                    NavigationPage navigationPage => navigationPage.CurrentPage,
                    MultiPage<Page> multiPage => multiPage.CurrentPage,
                    FlyoutPage flyoutPage => flyoutPage.Detail,
                    _ => null,
                };
                if (shown == null) return page;
                page = shown;
            }
        }

        /// <summary>The nearest NavigationPage that holds the page (the page itself when it is one).</summary>
        internal static bool TryGetNavigationPage(Page page, out NavigationPage navigationPage)
        {
            for (Element element = page; element != null && element is not Application; element = element.Parent)
            {
                if (element is NavigationPage found)
                {
                    navigationPage = found;
                    return true;
                }
            }
            navigationPage = null;
            return false;
        }

        internal static bool IsAncestorOf(Element ancestor, Element element)
        {
            for (var parent = element?.Parent; parent != null; parent = parent.Parent)
            {
                if (parent == ancestor) return true;
            }
            return false;
        }

        internal static bool IsInApplication(Page page)
        {
            for (Element element = page; element != null; element = element.Parent)
            {
                if (element is Application) return true;
            }
            return false;
        }

        static object[] ViewAndViewModel(object view)
        {
            if (view == null) return Array.Empty<object>();
            var viewModel = (view as BindableObject)?.BindingContext;
            return viewModel == null || ReferenceEquals(viewModel, view) ? new[] { view } : new[] { view, viewModel };
        }
    }
}
