/*
 * Shows the passkey onboarding step as a scrolling stack with an explanatory label and a label
 * holding the help-page address from the view model. Tapping the address label opens it in the
 * system browser through the view model's browser service.
 */
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SetPasskey
{
    public class SetPasskeyContentView : BaseContentView<SetPasskeyContentViewModel>
    {
        /// <summary>
        /// Filled by Assign(out) while the constructor builds the layout; SetBindings reads it, so
        /// it must only be called after that.
        /// </summary>
        private Label UrlLabel;

        public SetPasskeyContentView(SetPasskeyContentViewModel viewModel, IStyles styles, IDeviceInfo di) : base(viewModel, styles)
        {
            var scrollView = new ScrollView();
            {
                var content = new StackLayout();
                {
                    content.Children.Add(
                        new Label
                        {
                            Text = "Passkeys are a replacement for passwords. They're faster to sign in with, easier to use and much more secure.\r\n\r\nTo provide an additional layer of security, you will need to register or use a passkey. This passkey will be required each time you sign in.\r\n\r\nTo learn more about passkeys, visit the following link:"
                        }
                        .FontSize(16)
                        .Margin(20, 20)
                    );

                    // Text is copied once from viewModel.Url rather than bound; Url depends only
                    // on the device platform, so it does not change afterwards.
                    content.Children.Add(
                        new Label
                        {
                            Text = viewModel.Url
                        }
                        .FontSize(16)
                        .Margin(20, 0)
                        .Assign(out UrlLabel));
                }

                scrollView.Content = content;
            }
            Content = scrollView;

            SetBindings();
        }

        void SetBindings()
        {
            UrlLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(_ =>
                {
                    // The command does not await the browser launch; the returned task is handed
                    // to FireAndForgetSafeAsync, so the tap handler returns at once.
                    ViewModel.Browser.OpenAsync(ViewModel.Url, BrowserLaunchMode.SystemPreferred).FireAndForgetSafeAsync();
                })
            });
        }

    }
}
