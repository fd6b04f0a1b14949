/*
 * Base for platform-specific application state services. The shared method finds the page the user
 * is actually looking at by unwrapping the app's navigation and tab containers, and returns it
 * with its view model. Subclasses must supply RuntimePlatform and the notification check. They may
 * override the state lookup, which defaults to Unknown, and badge clearing, which defaults to
 * doing nothing.
 */
using System.Collections.Immutable;
using System.Linq;
using BraraRen.Mobile.Core.Controls.NavigationPage;
using BraraRen.Mobile.Core.Screens;

using Serilog;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;

using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using System;
using Prism;
using System.Diagnostics.CodeAnalysis;

namespace BraraRen.Mobile.Core.Services.Core.ApplicationState
{
    public abstract class BaseApplicationStateService<TService> : ServiceBase<TService>, IApplicationStateService
    {
        protected BaseApplicationStateService(Lazy<ILogger> loggerFactory) : base(loggerFactory)
        {
        }

        /// <summary>
        /// Unwraps in a fixed order: navigation page, then tab host, then a navigation page inside
        /// the tab, then the top modal. For example, MainPage as a navigation page showing a tab
        /// host whose selected tab is a navigation page showing P, with modal M pushed from P,
        /// returns M and M's view model.
        /// </summary>
        public (Page? page, IViewModel? viewModel) GetCurrentPageAndViewModel()
        {
            // Null when the current Prism application is not a Xamarin.Forms Application or has no
            // MainPage; every later step then leaves it null.
            var currentPage = (Prism.PrismApplicationBase.Current as Application)?.MainPage;
            if (currentPage is BraraRenNavigationPage navPage)
            {
                currentPage = navPage.CurrentPage;
            }

            if (currentPage is BraraRenTabHostPage tabPage)
            {
                currentPage = tabPage.CurrentPage;
            }

            if (currentPage is BraraRenNavigationPage navPage2)
            {
                currentPage = navPage2.CurrentPage;
            }

            // May also have a modal stack spawned by current tab
            if (currentPage?.Navigation?.ModalStack?.Count > 0)
            {
                // The last entry of ModalStack is the topmost modal.
                currentPage = currentPage.Navigation.ModalStack.Last();
            }

            // The view model is null when the page is null or its BindingContext does not
            // implement IViewModel.
            var currentViewModel = currentPage?.BindingContext as IViewModel;
            return (currentPage, currentViewModel);
        }

        public virtual ApplicationState GetApplicationState()
        {
            return ApplicationState.Unknown;
        }

        public virtual void ClearBadge()
        {
        }

        public abstract string RuntimePlatform { get; }

        public abstract bool AreNotificationsEnabled();
    }
}
