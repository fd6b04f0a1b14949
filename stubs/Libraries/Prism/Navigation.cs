// Stand-in for Prism.Forms navigation (Prism.Navigation): INavigationService and its extension
// methods, the navigation result, the aware interfaces pages and view models implement, and
// PageNavigationService, which navigates Xamarin.Forms pages by URI ("A", "Nav/A/B", "../A",
// "app:///Nav/A?x=1"), resolving each segment's page from the container under its name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Common
{
    /// <summary>Implemented by a navigation service that navigates relative to a given page.</summary>
    public interface IPageAware
    {
        Page Page { get; set; }
    }
}

namespace Prism.Navigation
{
    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public class NavigationException : Exception
    {
        public NavigationException(string message, Page page = null, Exception innerException = null)
            : base(message, innerException)
        {
            Page = page;
        }

        public Page Page { get; }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    /// <summary>Called on a new page and its view model before the page is shown.</summary>
    public interface IInitializeAsync
    {
        Task InitializeAsync(INavigationParameters parameters);
    }

    /// <summary>Called on a page and its view model when the page leaves the app for good.</summary>
    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(Uri uri);
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    /// <summary>The navigation calls that take the Xamarin.Forms options (modal, animated).</summary>
    public interface IPlatformNavigationService : INavigationService
    {
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated);
        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated);
    }

    public static class INavigationServiceExtensions
    {
        static IPlatformNavigationService Platform(INavigationService navigationService) =>
            navigationService as IPlatformNavigationService
            ?? throw new ArgumentException("This navigation service does not navigate Xamarin.Forms pages", nameof(navigationService));

        /// <summary>useModalNavigation: true pops the top modal page, false pops the NavigationPage, null decides from where the page is.</summary>
        public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) =>
            Platform(navigationService).GoBackAsync(parameters, useModalNavigation, animated);

        public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService, params (string Key, object Value)[] parameters) =>
            Platform(navigationService).GoBackAsync(ToParameters(parameters), null, true);

        public static Task<INavigationResult> GoBackToRootAsync(this INavigationService navigationService, INavigationParameters parameters = null) =>
            Platform(navigationService).GoBackToRootAsync(parameters);

        /// <summary>useModalNavigation: true shows the pages modally, false pushes them on the NavigationPage, null decides from where the current page is.</summary>
        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) =>
            Platform(navigationService).NavigateAsync(name, parameters, useModalNavigation, animated);

        /// <summary>The same, for callers that build the parameters in place (<c>parameters: new() { ... }</c>).</summary>
        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, NavigationParameters parameters, bool? useModalNavigation = null, bool animated = true) =>
            Platform(navigationService).NavigateAsync(name, parameters, useModalNavigation, animated);

        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) =>
            Platform(navigationService).NavigateAsync(uri, parameters, useModalNavigation, animated);

        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, params (string Key, object Value)[] parameters) =>
            Platform(navigationService).NavigateAsync(name, ToParameters(parameters), null, true);

        static INavigationParameters ToParameters((string Key, object Value)[] parameters)
        {
            var result = new NavigationParameters();
            foreach (var (key, value) in parameters ?? Array.Empty<(string, object)>())
                result.Add(key, value);
            return result;
        }
    }

    enum PageNavigationSource
    {
        Device,
        NavigationService,
    }

    /// <summary>
    /// Navigates relative to its page (IPageAware.Page when that page is still shown, otherwise
    /// the page on screen). Per segment, in order: IInitializeAsync on the new page, the page is
    /// shown, OnNavigatedFrom on the page left, OnNavigatedTo on the new page. Pages that leave
    /// get IDestructible.Destroy and a null BindingContext. Failures come back in the result;
    /// nothing is thrown.
    /// </summary>
    public class PageNavigationService : IPlatformNavigationService, IPageAware
    {
        protected readonly IContainerProvider _container;
        protected readonly IApplicationProvider _applicationProvider;
        protected readonly IPageBehaviorFactory _pageBehaviorFactory;
        Page _page;

        static int _serviceChanges;

        /// <summary>
        /// NavigationService while this service changes the page stacks; otherwise a pop comes from
        /// the device (the back button), which the page behaviours and the application answer.
        /// </summary>
        internal static PageNavigationSource NavigationSource =>
            _serviceChanges > 0 ? PageNavigationSource.NavigationService : PageNavigationSource.Device;

        public PageNavigationService(IContainerProvider container, IApplicationProvider applicationProvider, IPageBehaviorFactory pageBehaviorFactory)
        {
            _container = container;
            _applicationProvider = applicationProvider;
            _pageBehaviorFactory = pageBehaviorFactory;
        }

        Page IPageAware.Page
        {
            get => _page;
            set => _page = value;
        }

        public Task<INavigationResult> GoBackAsync() => GoBackInternal(null, null, true);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => GoBackInternal(parameters, null, true);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
            GoBackInternal(parameters, useModalNavigation, animated);

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters) => GoBackToRootInternal(parameters);

        public Task<INavigationResult> NavigateAsync(Uri uri) => NavigateInternal(uri, null, null, true);

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) => NavigateInternal(uri, parameters, null, true);

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
            NavigateInternal(uri, parameters, useModalNavigation, animated);

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null, null, true);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(name, parameters, null, true);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            Uri uri;
            try
            {
                uri = UriParsingHelper.Parse(name);
            }
            catch (Exception e)
            {
                return Task.FromResult<INavigationResult>(new NavigationResult { Exception = e });
            }
            return NavigateInternal(uri, parameters, useModalNavigation, animated);
        }

        /// <summary>The page this service navigates from.</summary>
        protected virtual Page GetCurrentPage() =>
            _page != null && PageUtilities.IsInApplication(_page) ? _page : PageUtilities.GetCurrentPage(_applicationProvider.MainPage);

        protected virtual Page CreatePage(string segmentName)
        {
            object created;
            try
            {
                created = _container.Resolve(typeof(object), segmentName);
            }
            catch (Exception e)
            {
                throw new NavigationException($"No page is registered for navigation under the name '{segmentName}'", null, e);
            }

            if (created is not Page page)
                throw new NavigationException($"'{segmentName}' resolves to {created?.GetType().FullName ?? "null"}, which is not a Page");

            _pageBehaviorFactory?.ApplyPageBehaviors(page);
            return page;
        }

        protected virtual async Task<INavigationResult> NavigateInternal(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                if (uri == null) throw new ArgumentNullException(nameof(uri));

                var segments = UriParsingHelper.GetUriSegments(uri);
                if (segments.Count == 0) throw new NavigationException($"'{uri.OriginalString}' names no page");

                // No IConfirmNavigation or IConfirmNavigationAsync check is made on the current
                // page before it is left, unlike Prism.Forms, which asks the page and its view
                // model first and returns a failed result without navigating when they refuse.
                var current = GetCurrentPage();
                if (uri.IsAbsoluteUri || current == null)
                {
                    await ReplaceMainPage(new SegmentReader(this, segments, parameters), useModalNavigation, animated);
                }
                else
                {
                    var hops = 0;
                    while (segments.Count > 0 && segments.Peek() == "..")
                    {
                        segments.Dequeue();
                        hops++;
                    }

                    var reader = new SegmentReader(this, segments, parameters);
                    if (hops > 0)
                        await NavigateUpAndOn(current, hops, reader, parameters, useModalNavigation, animated);
                    else
                        await ShowSegments(current, reader, useModalNavigation, animated);
                }
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        /// <summary>
        /// useModalNavigation true pops the top modal page, false pops the current page off its
        /// NavigationPage; null pops the NavigationPage when it holds more than one page and
        /// otherwise the top modal page.
        /// </summary>
        protected virtual async Task<INavigationResult> GoBackInternal(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                // The page is popped without asking its IConfirmNavigation or
                // IConfirmNavigationAsync implementation, unlike Prism.Forms, which returns a
                // failed result and stays on the page when that check refuses.
                var page = GetCurrentPage() ?? throw new NavigationException("No page is shown, so there is nothing to go back from");
                var backParameters = UriParsingHelper.GetSegmentParameters(null, parameters).WithNavigationMode(NavigationMode.Back);

                PageUtilities.TryGetNavigationPage(page, out var navigationPage);
                var modal = useModalNavigation
                    ?? !(navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1) && ModalStack.Count > 0;
                var target = PageUtilities.GetOnNavigatedToTarget(page, _applicationProvider.MainPage, modal);

                Page popped;
                if (modal)
                {
                    if (ModalStack.Count == 0) throw new NavigationException("There is no modal page to go back from", page);
                    popped = await Change(() => _applicationProvider.MainPage.Navigation.PopModalAsync(animated));
                }
                else
                {
                    if (navigationPage == null || navigationPage.Navigation.NavigationStack.Count < 2)
                        throw new NavigationException("The page is the first page of its NavigationPage (or has none), so there is no page to go back to", page);
                    popped = await Change(() => navigationPage.PopAsync(animated));
                }

                PageUtilities.OnNavigatedFrom(page, backParameters);
                PageUtilities.OnNavigatedTo(target, backParameters);
                PageUtilities.DestroyPage(popped);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        protected virtual async Task<INavigationResult> GoBackToRootInternal(INavigationParameters parameters)
        {
            try
            {
                var page = GetCurrentPage() ?? throw new NavigationException("No page is shown");
                if (!PageUtilities.TryGetNavigationPage(page, out var navigationPage))
                    throw new NavigationException("The page is not in a NavigationPage", page);

                var backParameters = UriParsingHelper.GetSegmentParameters(null, parameters).WithNavigationMode(NavigationMode.Back);

                var stack = navigationPage.Navigation.NavigationStack.ToList();
                if (stack.Count > 1)
                {
                    await Change(() => navigationPage.PopToRootAsync());
                    PageUtilities.OnNavigatedFrom(page, backParameters);
                    PageUtilities.OnNavigatedTo(PageUtilities.GetDisplayedPage(stack[0]), backParameters);
                    for (var i = stack.Count - 1; i > 0; i--)
                        PageUtilities.DestroyPage(stack[i]);
                }
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        IReadOnlyList<Page> ModalStack =>
            _applicationProvider.MainPage?.Navigation.ModalStack ?? (IReadOnlyList<Page>)Array.Empty<Page>();

        /// <summary>
        /// Absolute navigation: the first segment's page (with the pages it holds) becomes the
        /// main page; the old main page and any modal pages over it are destroyed. Later segments
        /// are shown from the new page.
        /// </summary>
        async Task ReplaceMainPage(SegmentReader reader, bool? useModalNavigation, bool animated)
        {
            var oldMain = _applicationProvider.MainPage;
            var left = PageUtilities.GetCurrentPage(oldMain);
            var firstParameters = reader.PeekParameters();

            var built = await Build(reader);
            var oldModals = ModalStack.ToList();

            await Change(async () =>
            {
                for (var i = 0; i < oldModals.Count; i++)
                    await oldMain.Navigation.PopModalAsync(false);
                _applicationProvider.MainPage = built.Root;
            });

            PageUtilities.OnNavigatedFrom(left, firstParameters);
            built.RaiseNavigatedTo();

            for (var i = oldModals.Count - 1; i >= 0; i--)
                PageUtilities.DestroyPage(oldModals[i]);
            PageUtilities.DestroyPage(oldMain);

            if (reader.HasNext)
                await ShowSegments(PageUtilities.GetDisplayedPage(built.Root), reader, useModalNavigation, animated);
        }

        /// <summary>
        /// Shows each remaining segment from <paramref name="current"/>: a NavigationPage is shown
        /// modally, another page is pushed on the NavigationPage that holds the current page unless
        /// useModalNavigation says modal (null: modal only when there is no such NavigationPage).
        /// </summary>
        async Task ShowSegments(Page current, SegmentReader reader, bool? useModalNavigation, bool animated)
        {
            while (reader.HasNext)
            {
                var segmentParameters = reader.PeekParameters();

                var built = await Build(reader);
                var inNavigationPage = PageUtilities.TryGetNavigationPage(current, out var navigationPage);
                var modal = built.Root is NavigationPage || (useModalNavigation ?? !inNavigationPage);

                if (modal)
                {
                    await Change(() => _applicationProvider.MainPage.Navigation.PushModalAsync(built.Root, animated));
                }
                else
                {
                    if (!inNavigationPage)
                    {
                        PageUtilities.DestroyPage(built.Root);
                        throw new NavigationException($"Can't push {built.Root.GetType().Name}: {current.GetType().Name} is not in a NavigationPage (navigate modally instead)", current);
                    }
                    await Change(() => navigationPage.PushAsync(built.Root, animated));
                }

                PageUtilities.OnNavigatedFrom(current, segmentParameters);
                built.RaiseNavigatedTo();
                current = PageUtilities.GetDisplayedPage(built.Root);
            }
        }

        /// <summary>
        /// "../" hops: each removes one page, the current one first, from the current page's
        /// NavigationPage. With segments after the hops, these are shown first and the pages then
        /// removed from underneath ("../B" replaces the current page with B); without, it goes
        /// back that many pages.
        /// </summary>
        async Task NavigateUpAndOn(Page current, int hops, SegmentReader reader, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (!PageUtilities.TryGetNavigationPage(current, out var navigationPage))
                throw new NavigationException("'../' needs the current page to be in a NavigationPage", current);

            var stack = navigationPage.Navigation.NavigationStack.ToList();
            var index = stack.FindIndex(p => p == current || PageUtilities.IsAncestorOf(p, current));
            if (index < 0) index = stack.Count - 1;

            if (reader.HasNext)
            {
                if (hops > index + 1)
                    throw new NavigationException($"'../' goes up {hops} pages, but the NavigationPage holds only {index + 1}", current);

                var removed = stack.GetRange(index + 1 - hops, hops);
                await ShowSegments(current, reader, useModalNavigation, animated);
                await Change(() =>
                {
                    foreach (var page in removed) navigationPage.Navigation.RemovePage(page);
                    return Task.CompletedTask;
                });
                foreach (var page in removed) PageUtilities.DestroyPage(page);
                return;
            }

            if (hops > index)
                throw new NavigationException($"'../' goes back {hops} pages, but only {index} are below the current page", current);

            var backParameters = UriParsingHelper.GetSegmentParameters(null, parameters).WithNavigationMode(NavigationMode.Back);

            var leaving = stack.GetRange(index + 1 - hops, hops);
            var target = PageUtilities.GetDisplayedPage(stack[index - hops]);
            await Change(async () =>
            {
                foreach (var page in leaving.Take(hops - 1)) navigationPage.Navigation.RemovePage(page);
                await navigationPage.PopAsync(animated);
            });

            PageUtilities.OnNavigatedFrom(current, backParameters);
            PageUtilities.OnNavigatedTo(target, backParameters);
            foreach (var page in leaving) PageUtilities.DestroyPage(page);
        }

        /// <summary>
        /// Creates the next segment's page and initialises it. A NavigationPage takes the following
        /// segments' pages as its stack (up to another NavigationPage); a TabbedPage has all its
        /// tabs initialised, and when the next segment names one of its tabs that tab is selected.
        /// </summary>
        async Task<BuiltPages> Build(SegmentReader reader)
        {
            var built = new BuiltPages();
            var (root, rootParameters) = reader.Take();
            built.Root = root;
            await Add(built, root, rootParameters, reader);

            if (root is NavigationPage navigationPage)
            {
                while (reader.HasNext && reader.PeekPage() is not NavigationPage)
                {
                    var (page, pageParameters) = reader.Take();
                    await Add(built, page, pageParameters, reader);
                    await Change(() => navigationPage.PushAsync(page, false));
                }
            }
            return built;
        }

        async Task Add(BuiltPages built, Page page, INavigationParameters parameters, SegmentReader reader)
        {
            await PageUtilities.OnInitializedAsync(page, parameters);
            built.NavigatedTo.Add((page, parameters));

            if (page is TabbedPage tabbedPage)
            {
                foreach (var tab in tabbedPage.Children)
                    await PageUtilities.OnInitializedAsync(PageUtilities.GetDisplayedPage(tab), parameters);

                if (reader.HasNext && FindTab(tabbedPage, reader.PeekName()) is { } selected)
                {
                    reader.Skip();
                    tabbedPage.CurrentPage = selected;
                }
                built.NavigatedTo.Add((PageUtilities.GetDisplayedPage(tabbedPage.CurrentPage), parameters));
            }
        }

        static Page FindTab(TabbedPage tabbedPage, string name) =>
            tabbedPage.Children.FirstOrDefault(tab =>
                tab.GetType().Name == name
                || (tab is NavigationPage navigationPage && navigationPage.RootPage?.GetType().Name == name));

        internal static async Task<T> Change<T>(Func<Task<T>> change)
        {
            _serviceChanges++;
            try
            {
                return await change();
            }
            finally
            {
                _serviceChanges--;
            }
        }

        internal static Task Change(Func<Task> change) => Change(async () =>
        {
            await change();
            return true;
        });

        sealed class BuiltPages
        {
            public Page Root;
            public readonly List<(Page Page, INavigationParameters Parameters)> NavigatedTo = new List<(Page, INavigationParameters)>();

            public void RaiseNavigatedTo()
            {
                foreach (var (page, parameters) in NavigatedTo)
                    PageUtilities.OnNavigatedTo(page, parameters);
            }
        }

        /// <summary>Reads the segments in order, creating each page once, when first looked at.</summary>
        sealed class SegmentReader
        {
            readonly PageNavigationService _service;
            readonly Queue<string> _segments;
            readonly INavigationParameters _parameters;
            Page _peeked;

            public SegmentReader(PageNavigationService service, Queue<string> segments, INavigationParameters parameters)
            {
                _service = service;
                _segments = segments;
                _parameters = parameters;
            }

            public bool HasNext => _segments.Count > 0;

            public string PeekName() => UriParsingHelper.GetSegmentName(_segments.Peek());

            public INavigationParameters PeekParameters() =>
                UriParsingHelper.GetSegmentParameters(_segments.Peek(), _parameters).WithNavigationMode(NavigationMode.New);

            public Page PeekPage()
            {
                if (_segments.Peek() == "..")
                    throw new NavigationException("'../' is only allowed at the start of a URI");
                return _peeked ??= _service.CreatePage(PeekName());
            }

            public (Page Page, INavigationParameters Parameters) Take()
            {
                var page = PeekPage();
                var parameters = PeekParameters();
                Skip();
                return (page, parameters);
            }

            public void Skip()
            {
                _segments.Dequeue();
                _peeked = null;
            }
        }
    }
}
