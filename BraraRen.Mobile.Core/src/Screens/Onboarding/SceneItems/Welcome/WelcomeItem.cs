/*
 * Builds the onboarding welcome step. The item takes the OnboardingState as its config and fixes
 * its panel, back and button settings. The view shows a fixed intro label that fades in and out,
 * and asks for a primary Continue proceed button.
 */
using BraraRen.Mobile.Core.Screens.Scene.Items;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Onboarding.Models;
using System.Threading.Tasks;
using BraraRen.DTO.User;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.Welcome
{
    public class WelcomeItem : SceneItem<OnboardingState>
    {
        public WelcomeItem()
        {
            // The title is computed when requested, not at construction, so it reflects the config
            // set afterwards. With a given name of Test it reads "Welcome\r\nTest" for Onboarded
            // and "Welcome back,\r\nTest" for RegisteredWithMe; no name or any other status gives
            // "Welcome".
            DynamicHeaderTitle = () => Config?.RegistrationDetails?.GivenName switch
            {
                { } firstName when Config?.MobileStatus == MobileUserStatus.Onboarded => "Welcome\r\n" + firstName,
                { } firstName when Config?.MobileStatus == MobileUserStatus.RegisteredWithMe => $"Welcome back,\r\n{firstName}",
                _ => "Welcome"
            };

            ShowBottomPanel = true;
            CanGoBack = false;
            BottomButtonText = "Continue";
        }
    }

    public class WelcomeItemView : SceneItemView<WelcomeItem>, IControlExternalProceedButton
    {
        public WelcomeItemView(WelcomeItem item) : base(item)
        {
            Content = new Label()
            {
                Text = "Your safe, easy way to order scripts, manage medications, set reminders, shop, get rewards and stay in touch with your MelveNor Zalretor pharmacy.",
                FontSize = 26,
            }.Margins(left: 20, top: 20, right: 60, bottom: 20);
        }

        public override Task AnimateIn(uint duration) => Content.FadeTo(1);
        public override Task AnimateOut(uint duration) => Content.FadeTo(0);

        public SelrefenButtonState GetDesiredState() => new SelrefenButtonState(SelrefenButtonStyle.Primary, "Continue");
        public IExternalProceedButtonStateController ProceedButtonStateController { get; set; } = default!;
    }
}
