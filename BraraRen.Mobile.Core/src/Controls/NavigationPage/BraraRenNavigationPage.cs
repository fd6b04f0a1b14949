using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Controls.NavigationPage
{
    /// <summary>
    /// The navigation page the app's stacks are built on.
    /// </summary>
    public class BaseNavigationPage : Xamarin.Forms.NavigationPage
    {
        public BaseNavigationPage()
        {
        }

        public BaseNavigationPage(Page root) : base(root)
        {
        }
    }

    /// <summary>
    /// The app's navigation page: Prism resolves it under "BaseNavigationPage" for a route and pushes
    /// the route's next page as its root, and the tab host wraps each tab's root page in one.
    /// </summary>
    public class BraraRenNavigationPage : BaseNavigationPage
    {
        public BraraRenNavigationPage()
        {
        }

        public BraraRenNavigationPage(Page root) : base(root)
        {
        }
    }
}
