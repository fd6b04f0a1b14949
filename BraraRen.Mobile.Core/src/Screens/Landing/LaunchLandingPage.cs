/*
 * Shows only a centred spinning activity indicator while LaunchLandingViewModel navigates away as
 * soon as the page is reached.
 */
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Landing
{
    public class LaunchLandingPage : BasePage<LaunchLandingViewModel>
    {
        public LaunchLandingPage(LaunchLandingViewModel viewModel, IStyles styles) 
            : base(viewModel, styles)
        {
            // Nothing else is set as content, so the page stays a spinner until navigation
            // replaces it.
            Content = 
                new ActivityIndicator {
                        IsRunning = true
                    }
                    .Center();
        }
    }
}
