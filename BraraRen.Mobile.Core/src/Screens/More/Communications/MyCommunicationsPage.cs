/*
 * Shows the communications settings as one CardSettingView row with a switch on its right that
 * reflects NotificationsEnabled. The switch ignores input. Taps land on the surrounding grid,
 * which runs the toggle command, so the view model decides the new state instead of the switch
 * flipping locally. Two subscriptions fade a busy indicator in while the toggle command executes
 * or while IsBusy is true.
 */
using System;
using System.Reactive.Disposables;
using ReactiveUI;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.More.Communications
{
    public class MyCommunicationsPage : SelrefenDetailPage<MyCommunicationsViewModel>
    {
        protected override bool ExpectedPresentationIsTabbedHint => true;
        public MyCommunicationsPage(MyCommunicationsViewModel viewModel,
            IStyles styles) : base(viewModel, styles)
        {
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Communications");
            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {
            // The selector returns zero for true and 0.2 seconds for false, so the indicator is
            // asked to appear at once and to fade out only after the delay.
            this.WhenAnyObservable(x => x.ViewModel.TogglePushNotificationStatusCommand.IsExecuting)
                .ThrottleToUI(x => x ? System.TimeSpan.Zero : System.TimeSpan.FromSeconds(0.2))
                .Subscribe(x => BusyIndicator.FadeTo(x ? 1 : 0))
                .DisposeWith(Disposables);
            
            // Both streams drive the same indicator independently, so whichever emitted last sets
            // its opacity.
            this.WhenAnyValue(x => x.ViewModel.IsBusy)
                .ThrottleToUI(x => x ? System.TimeSpan.Zero : System.TimeSpan.FromSeconds(0.2))
                .Subscribe(x => BusyIndicator.FadeTo(x ? 1 : 0))
                .DisposeWith(Disposables);
        }

        private void SetContent()
        {
            Content = new StackLayout
            {
                Padding = 20,
                Children =
                {
                    new CardSettingView()
                    {
                        // Padding and background override the card defaults so the row blends into
                        // the page instead of looking like a white card.
                        Padding = 0,
                        BackgroundColor = Color.Transparent,
                        TitleLabelText = "Push Notifications",
                        SubtitleLabelText = "Receive important reminders and health messages",
                        RightContentView =
                        {
                            Content =
                                new Grid()
                                {
                                    Children ={
                                        new Switch {InputTransparent = true}
                                        .Bind(nameof(ViewModel.NotificationsEnabled), BindingMode.OneWay)
                                        .Top()
                                    }
                                }
                                .WithNativeTouchEffect(ViewModel.TogglePushNotificationStatusCommand)
                                .Height(40)
                                .Top()
                        }
                    }
                }
            };
        }
    }
}
