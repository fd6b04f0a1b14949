/*
 * Hosts the app's five main tabs in a tabbed page, each resolved from the DryIoc container and
 * wrapped in a BraraRenNavigationPage. The page hands the tabs' view models to its view model,
 * shows the view model's order item count as a badge on the order tab, and logs a navigation
 * analytics event whenever the visible tab changes. The constructor must run in order: the view
 * model is assigned first because later steps subscribe to it and write into it.
 */
using DryIoc;
using DynamicData;
using BraraRen.Mobile.Core.Controls.NavigationPage;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Dashboard;
using BraraRen.Mobile.Core.Screens.More;
using BraraRen.Mobile.Core.Screens.Order;
using BraraRen.Mobile.Core.Screens.Product;
using BraraRen.Mobile.Core.Screens.Scripts;
using BraraRen.Mobile.Core.Services.Core.Analytics;
using BraraRen.Mobile.Core.Style;
using Plugin.Badge.Abstractions;
using ReactiveUI;
using ReactiveUI.XamForms;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens
{
    public class BraraRenTabHostPage : ReactiveTabbedPage<BraraRenTabHostViewModel>
    {
        private readonly IStyles _styles;
        private readonly IContainer _container;

        private MyOrderPage MyOrderPage;

        public BraraRenTabHostPage(IStyles styles, IContainer container, BraraRenTabHostViewModel viewModel)
        {
            // The view model is set first because the badge subscription and the TabbedViewModels
            // assignment below both dereference ViewModel.
            ViewModel = viewModel;

            // A plain ContentPage is current before the tabs exist; OnCurrentPageChanged reduces
            // its type name to "Content" and skips logging for it.
            CurrentPage = new ContentPage();

            _styles = styles;
            _container = container;

            NavigationPage.SetHasNavigationBar(this, false);

            this.SetTabBarBottomOnAndroid();
            
            UnselectedTabColor = _styles.AppColours.Primary;
            SelectedTabColor = _styles.AppColours.Accent;

            if (Device.RuntimePlatform == Device.Android)
            {
                BarBackgroundColor = Color.White;
            }


            // Each resolved page becomes the root of its own navigation wrapper; Assign keeps the
            // unwrapped order page in the field so the badge can target it.
            Children.AddRange(new Page[]
            {
                _container.Resolve<DashboardPage>(),
                _container.Resolve<ScriptListPage>(),
                _container.Resolve<TopLevelProductSearchPage>(),
                _container.Resolve<MyOrderPage>().Assign(out MyOrderPage),
                _container.Resolve<MorePage>()
            }.Select(x => new BraraRenNavigationPage(x)));

            // Fires with the current count and on every change; a count of 0 sets empty badge
            // text, and 3 shows "3". The subscription is released through the view model's
            // Disposables.
            this.WhenAnyValue(x => x.ViewModel.OrderItemsCount)
                .Subscribe(x =>
                {
                    TabBadge.SetBadgeColor(MyOrderPage, styles.AppColours.SELREFENSun);
                    TabBadge.SetBadgeTextColor(MyOrderPage, Color.White);
                    TabBadge.SetBadgeText(MyOrderPage, x == 0 ? "" : x.ToString());

                    TabBadge.SetBadgePosition(MyOrderPage, Device.RuntimePlatform == Device.Android ? BadgePosition.PositionTopRight : BadgePosition.PositionBottomRight);
                })
                .DisposeWith(ViewModel.Disposables);

            // The tabs' view models are taken from each wrapper's root page BindingContext; this
            // LINQ query is deferred, so it re-reads Children on every enumeration.
            ViewModel.TabbedViewModels = Children.OfType<NavigationPage>()
                .Select(x => x.RootPage.BindingContext)
                .OfType<ViewModelBase>();
        }

        protected override void OnChildAdded(Xamarin.Forms.Element child)
        {
            base.OnChildAdded(child);

            // The tab bar takes its icon from the wrapper, so the root page's icon is copied onto
            // it.
            if (child is BraraRenNavigationPage mtnp)
            {
                mtnp.IconImageSource = mtnp.RootPage.IconImageSource;
            }
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            // For a wrapped tab, the page on top of its navigation stack is used rather than the
            // wrapper.
            var page = (CurrentPage is Xamarin.Forms.NavigationPage navigationPage ? navigationPage.CurrentPage : CurrentPage);

            if (page is BasePage basePage)
            {
                basePage.UpdateStatusBar();
            }

            // Every "Page" in the type name is removed, so TopLevelProductSearchPage is logged as
            // "TopLevelProductSearch".
            var navigationTitle = page.GetType().Name.Replace("Page", "");

            if (navigationTitle == "Content")
            {
                return;
            }

            // The event is started without awaiting, so tab switching does not wait on analytics.
            AnalyticsService.Instance.LogEvent(
                "navigation", 
                new Dictionary<string, object>
                {
                    ["view"] = navigationTitle
                }.ToImmutableDictionary())
            .FireAndForgetSafeAsync();
        }
        
        protected override bool OnBackButtonPressed()
        {
            // Any exception from the base back handling is swallowed and reported as handled by
            // returning true.
            try
            {
                return base.OnBackButtonPressed();
            }
            catch
            {
                return true;
            }
        }
    }
}
