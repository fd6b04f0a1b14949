/*
 * Wraps Prism's page navigation to add two side effects before handing off to the base behaviour.
 * When going back, it finds the page that will be revealed and, if that page's binding context is
 * an IEarlyModalPopListener, notifies it before the pop happens. On forward navigation it logs an
 * analytics event named after the target page, except for the tab host.
 */
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using IAnalyticsService = BraraRen.Mobile.Core.Services.Core.Analytics.IAnalyticsService;
using AnalyticsService = BraraRen.Mobile.Core.Services.Core.Analytics.AnalyticsService;
using IModalPopListener = BraraRen.Mobile.Core.Screens.Abstractions.Markers.IModalPopListener;
using IModalPushListener = BraraRen.Mobile.Core.Screens.Abstractions.Markers.IModalPushListener;
using IEarlyModalPopListener = BraraRen.Mobile.Core.Screens.Abstractions.Markers.IEarlyModalPopListener;
using BraraRen.Mobile.Core.Extensions;
using System.Collections.Immutable;

namespace BraraRen.Mobile.Core.Services.Navigation
{
    public class CustomNavigationService : PageNavigationService
    {
        public CustomNavigationService(
            IContainerProvider container,
            IApplicationProvider applicationProvider,
            IPageBehaviorFactory pageBehaviorFactory
        ) : base(container, applicationProvider, pageBehaviorFactory)
        {

        }

        protected override async Task<INavigationResult> GoBackInternal(
            INavigationParameters parameters,
            bool? useModalNavigation,
            bool animated
        )
        {
            // Any failure in this lookup or in the listener is swallowed, so the back navigation
            // below still runs.
            try
            {
                // A null useModalNavigation is resolved from the current page for this lookup only,
                // and the base call still receives the original value.
                var currentPage = this.GetCurrentPage();
                var backTarget = PageUtilities.GetOnNavigatedToTarget(currentPage, this._applicationProvider.MainPage, ResolveModalGoBack(currentPage, useModalNavigation));
                if (backTarget != null)
                {
                    if (backTarget.BindingContext is IEarlyModalPopListener listener)
                    {
                        listener.OnPoppingTo(parameters);
                    }
                }
            }
            catch (Exception)
            {
            }

            return await base.GoBackInternal(parameters, useModalNavigation, animated);
        }

        /// <summary>
        /// Decides whether going back means popping a modal when the caller left this unspecified.
        /// </summary>
        private static bool ResolveModalGoBack(Page currentPage, bool? useModalNavigation)
        {
            if (useModalNavigation.HasValue)
            {
                return useModalNavigation.Value;
            }

            // Accepts either the current page itself or its parent as the NavigationPage.
            var navPage = currentPage as NavigationPage ?? currentPage?.Parent as NavigationPage;
            if (navPage == null)
            {
                // A page that is not inside a NavigationPage is treated as modal.
                return true;
            }

            // Inside a NavigationPage, only the root page with modals open counts as modal, and
            // deeper pages pop within the stack.
            return navPage.CurrentPage == navPage.RootPage && navPage.Navigation.ModalStack.Count > 0;
        }

        protected override Task<INavigationResult> NavigateInternal(
            Uri uri,
            INavigationParameters parameters,
            bool? useModalNavigation,
            bool animated
        )
        {
            // Takes the last path segment before any query and removes every "Page" substring, so
            // "NavigationPage/ProfilePage?id=3" becomes "Profile".
            var name = uri.OriginalString.Contains("?") 
                ? uri.OriginalString.Split("?")[0].Split('/').Last().Replace("Page", "") 
                : uri.OriginalString.Split('/').Last().Replace("Page", "");

            // The tab host gets no analytics event.
            if (name == "BraraRenTabHost")
            {
                return base.NavigateInternal(uri, parameters, useModalNavigation, animated);
            }

            // The logging task is not awaited, so navigation goes on without waiting for it.
            AnalyticsService.Instance.LogEvent(
                name: "navigation",
                data: new Dictionary<string, object>()
                {
                    ["view"] = name,
                }.ToImmutableDictionary()
            ).FireAndForgetSafeAsync();

            return base.NavigateInternal(uri, parameters, useModalNavigation, animated);
        }
    }
}
