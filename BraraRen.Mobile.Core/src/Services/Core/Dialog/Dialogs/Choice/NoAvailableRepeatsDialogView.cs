/*
 * Shows a dialog that explains why zero repeats can appear, built in code once a
 * NoAvailableRepeatsViewModel becomes the binding context. Binding builds the prompt card inside a
 * dimmed full-screen container and lets a touch outside cancel the dialog. It also gives the view
 * model a Dismiss delegate that completes the dialog through DialogNotifier. The cancel label runs
 * the view model's CancelCommand, which awaits that delegate. Presentation slides the card up from
 * below and dismissal slides it back down.
 */
using AiForms.Dialogs.Abstractions;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Choice
{
    public class NoAvailableRepeatsDialogView : DialogView
    {
        /// <summary>
        /// Dimmed backdrop that receives the prompt card once a view model is bound.
        /// </summary>
        private readonly ContentView _dialogContainer;
        /// <summary>
        /// Set by GetPromptView, and null until then, in which case both animations only run their
        /// base versions.
        /// </summary>
        private View? _promptView = null;

        private NoAvailableRepeatsViewModel? ViewModel => BindingContext as NoAvailableRepeatsViewModel;

        public NoAvailableRepeatsDialogView()
        {
            HorizontalLayoutAlignment = LayoutAlignment.Center;
            VerticalLayoutAlignment = LayoutAlignment.Center;

            // A black backdrop at 0.25 alpha, padded 100 from the top so the card stays below that
            // band.
            Content = new ContentView { BackgroundColor = Color.Black.MultiplyAlpha(0.25) }
                .Paddings(0, 100, 0, 0)
                .FillExpand()
                .Assign(out _dialogContainer);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context, or null, leaves the backdrop empty and keeps the previous
            // Dismiss untouched.
            if (ViewModel != null)
            {
                _dialogContainer.Content = GetPromptView();
                IsCanceledOnTouchOutside = true;
                ViewModel.Dismiss = async () =>
                {
                    DialogNotifier.Complete();
                    return;
                }
                ;
            }
        }

        /// <summary>
        /// Async void: the caller resumes at the first await, before the slide ends.
        /// </summary>
        public async override void RunPresentationAnimation()
        {
            base.RunPresentationAnimation();

            if (_promptView == null)
                return;

            // Offsetting by the card's own height starts it exactly one card height below its
            // resting place, and 250 ms later it reaches zero.
            _promptView.TranslationY = _promptView.Height;
            await Task.Delay(100);
            await _promptView.TranslateTo(0, 0, 250, Easing.CubicOut);
        }

        public async override void RunDismissalAnimation()
        {
            base.RunDismissalAnimation();
            if (_promptView == null)
                return;
            // Slides the card down by its height over 250 ms after the base dismissal has started.
            await _promptView.TranslateTo(0, _promptView.Height, 250, Easing.CubicOut);
        }

        /// <summary>
        /// Reads ViewModel.CancelCommand, so it needs a bound NoAvailableRepeatsViewModel. Each
        /// call builds a new card and replaces _promptView. The 40-high first row holds the 40 by
        /// 40 cancel label at the top end, since it sets no row. Rows 1 and 2 hold the heading and
        /// body, and the scroll view lets long text scroll.
        /// </summary>
        public View GetPromptView()
        {
            var dialogContainer = new Frame
            {
                HasShadow = false,
                Padding = 0,
                CornerRadius = 5,
                IsClippedToBounds = false,
                BackgroundColor = Color.White,
                Content = new ScrollView
                {
                    Content = new Grid
                    {
                        RowDefinitions = Rows.Define(
                            40,
                            Auto,
                            Auto,
                            Auto
                        ),
                        RowSpacing = 12,
                        Children = {
                            new Label
                            {
                                FontFamily = "Semibold",
                                TextColor = Styles.Instance.AppColours.TextColour,
                                FontSize = 20,
                                Text = "Why is this showing '0' repeats, when I have more?"
                            }.Margin(16, 0).Row(1),
                            new Label
                            {
                                TextColor = Styles.Instance.AppColours.TextColour,
                                FontSize = 14,
                                Text = "If your eScript says you have zero repeats but you expect more, here are some points to consider:\n\nEach eScript token is valid for a single use. This means that tokens expire after you've had your script dispensed. You will need a new token for the next dispense.\n\nTo view your remaining repeats, simply add the newest eScript token you received (via email or SMS) after your most recent dispense.  \n\nTap on a token to update your medication list and refresh the repeat count to accurately reflect how many you have left.\n\nIf you didn't receive an SMS or email, it could be because your pharmacy manages your repeat tokens. If this is the case, ask the pharmacy team to add these. \n\nPlease note, if you have filled your last repeat and the app shows you have '0' repeats, then it might be time to visit your doctor for a new prescription.",
                            }.Margin(16, 0).Row(2),
                            new Label { Text = "\uF00D", FontFamily = "fa6-regular", FontSize = 18, TextColor = Styles.Instance.AppColours.GreyWeb, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, BackgroundColor = Color.Transparent }.Size(40).Top().End().WithNativeTouchEffect(ViewModel.CancelCommand),

                        },


                    }
                }
            }
            .Bottom()
            .Margin(16, 0)
            .Paddings(0, 0, 0, 40)
            .Assign(out _promptView);

            return _promptView;
        }
    }
}
