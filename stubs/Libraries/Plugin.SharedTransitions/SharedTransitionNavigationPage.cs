// Stand-in for Plugin.SharedTransitions (not served): SharedTransitionNavigationPage, a
// NavigationPage that on a phone animates shared elements between pages. The app only names it (as a
// navigation route segment), so it is a plain NavigationPage here; no transition is drawn.
using Xamarin.Forms;

namespace Plugin.SharedTransitions
{
    public class SharedTransitionNavigationPage : NavigationPage
    {
        public SharedTransitionNavigationPage()
        {
        }

        public SharedTransitionNavigationPage(Page root) : base(root)
        {
        }
    }
}
