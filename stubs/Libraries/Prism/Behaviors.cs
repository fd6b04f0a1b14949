// Stand-in for Prism.Forms' page behaviours (Prism.Behaviors): what the navigation service
// attaches to the pages it creates, so pages answer events that don't go through it (the back
// button popping a NavigationPage).
using System.Linq;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public interface IPageBehaviorFactory
    {
        void ApplyPageBehaviors(Page page);
    }

    /// <summary>
    /// A NavigationPage answers the device popping a page; the pages a NavigationPage or
    /// TabbedPage already holds get the same behaviours. A NavigationPage is only given its
    /// behaviour once.
    /// </summary>
    public class PageBehaviorFactory : IPageBehaviorFactory
    {
        public void ApplyPageBehaviors(Page page)
        {
            switch (page)
            {
                case NavigationPage navigationPage:
                    if (navigationPage.Behaviors.OfType<NavigationPageSystemGoBackBehavior>().Any()) return;
                    navigationPage.Behaviors.Add(new NavigationPageSystemGoBackBehavior());
                    foreach (var child in navigationPage.Navigation.NavigationStack.ToList()) ApplyPageBehaviors(child);
                    break;
                case MultiPage<Page> multiPage:
                    foreach (var child in multiPage.Children.ToList()) ApplyPageBehaviors(child);
                    break;
            }
        }
    }

    /// <summary>
    /// The device (back button) popped a page off the NavigationPage: the popped page is
    /// navigated from, the page now shown navigated to (NavigationMode.Back), the popped page
    /// destroyed.
    /// </summary>
    sealed class NavigationPageSystemGoBackBehavior : Behavior<NavigationPage>
    {
        protected override void OnAttachedTo(NavigationPage page)
        {
            base.OnAttachedTo(page);
            page.Popped += OnPopped;
        }

        protected override void OnDetachingFrom(NavigationPage page)
        {
            page.Popped -= OnPopped;
            base.OnDetachingFrom(page);
        }

        static void OnPopped(object sender, NavigationEventArgs e)
        {
            if (PageNavigationService.NavigationSource != PageNavigationSource.Device) return;

            var parameters = new NavigationParameters().WithNavigationMode(NavigationMode.Back);
            PageUtilities.OnNavigatedFrom(PageUtilities.GetDisplayedPage(e.Page), parameters);
            PageUtilities.OnNavigatedTo(PageUtilities.GetDisplayedPage((NavigationPage)sender), parameters);
            PageUtilities.DestroyPage(e.Page);
        }
    }
}
