/*
 * Builds and keeps up to date the rewards setup dialog shown while the view model's Mode is
 * NotSetup. A constructor subscription rebuilds the layout whenever SetupMode or Mode changes in
 * that mode, then calls SetBindings and focuses the right entry once fetching ends. SetContent
 * chooses the entry and the buttons from SetupMode and stores the controls it makes in the public
 * fields through Assign. SetBindings then pushes view model changes onto those fields: button
 * states, the resend countdown, validation text and colour, focus, and animated title and
 * description text. The order matters, because the bindings only reach controls that the latest
 * SetContent assigned.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using Xamarin.CommunityToolkit.Markup;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using ReactiveUI;
using System;
using BraraRen.Mobile.Core.Playground.Controls.Input;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    /// <summary>
    /// The view model arrives through the base constructor; every layout and binding below reads it
    /// through ViewModel.
    /// </summary>
    public class RewardsSetupContentView : BaseContentView<MyRewardsViewModel>
    {
        /// <summary>
        /// The control fields are set by SetContent only for the controls the current SetupMode
        /// creates, so a field keeps an earlier build's control or stays null until its mode is
        /// first built.
        /// </summary>
        public Label TitleLabel;
        public Label DescriptionLabel;
        public FormEntry RewardsNumberEntry;
        public FormEntry VerificationCodeEntry;
        public Button LinkRewardsNumberButton;
        public Button ResendCodeButton;
        public Button VerifyCodeButton;
        /// <summary>
        /// Holds the subscriptions made by SetBindings, so that the next rebuild can dispose them
        /// all at once with Clear.
        /// </summary>
        private readonly CompositeDisposable _bindings = new CompositeDisposable();

        public RewardsSetupContentView(MyRewardsViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // WhenAnyValue emits the current pair on subscribe, so the dialog is built at once if
            // Mode already equals NotSetup, and again on each later SetupMode change while it
            // stays NotSetup; the synchronization context is captured when the constructor runs.
            viewModel
                .WhenAnyValue(x => x.SetupMode, x => x.Mode)
                .Where(x => x.Item2 == RewardsScreenMode.NotSetup)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(async _ =>
                {
                    // SetContent must run before SetBindings, because the bindings read the
                    // control fields that SetContent has just assigned.
                    SetContent();
                    SetBindings();
                    // Polls every 0.1 s until the view model leaves Fetching; a null ViewModel
                    // also ends the loop.
                    while (ViewModel?.State == Abstractions.ScreenState.ScreenState.Fetching)
                        await Task.Delay(TimeSpan.FromSeconds(0.1));
                    // Mode can change while the loop waits, so focus is set only if the dialog is
                    // still the NotSetup one.
                    if (ViewModel?.Mode != RewardsScreenMode.NotSetup)
                        return;
                    // Focuses whichever entry this build created: the code entry in
                    // EnterVerificationCode mode, the rewards number entry in every other mode.
                    if (ViewModel?.SetupMode == RewardScreenSetupMode.EnterVerificationCode)
                        VerificationCodeEntry?.Entry.Focus();
                    else
                        RewardsNumberEntry?.Entry.Focus();
                });
        }

        /// <summary>
        /// EnterVerificationCode gets a numeric entry bound to VerificationCode, and other modes
        /// get a chat-keyboard entry bound to RewardsNumber. The validation colour set here is only
        /// the starting value. The button area comes from a switch expression with arms for
        /// SetNumberForMultipleMatch and EnterVerificationCode only, and C# throws at run time for
        /// any value with no arm.
        /// </summary>
        void SetContent()
        {
            Content = new ScrollView
            {
                Content = new Frame
                {
                    Margin = new Thickness(20, -10, 20, 20),
                    Padding = new Thickness(20, 20, 20, 20),
                    HasShadow = false,
                    CornerRadius = 20,
                    Content = new StackLayout
                    {
                        Spacing = 16,
                        Children =
                        {
                            DialogLabel("", true, true).Assign(out TitleLabel),
                            DialogLabel("", false, false).Assign(out DescriptionLabel),
                            (ViewModel.SetupMode == RewardScreenSetupMode.EnterVerificationCode
                                ? DialogEntry(Keyboard.Numeric)
                                    .Invoke(x => x.ValidationView.Colour = ViewModel.VerificationMessageIsError
                                        ? Styles.AppColours.SELREFENRed
                                        : Styles.AppColours.Accent)
                                    .Bind(FormEntry.TextProperty, nameof(ViewModel.VerificationCode))
                                    .Assign(out VerificationCodeEntry)
                                : DialogEntry(Keyboard.Chat)
                                    .Invoke(x => x.ValidationView.Colour = ViewModel.VerificationMessageIsError
                                        ? Styles.AppColours.SELREFENRed
                                        : Styles.AppColours.Accent)
                                    .Bind(FormEntry.TextProperty, nameof(ViewModel.RewardsNumber))
                                    .Assign(out RewardsNumberEntry)),
                            ViewModel.SetupMode switch
                            {
                                RewardScreenSetupMode.SetNumberForMultipleMatch => new Button
                                {
                                    Command = ViewModel.LinkRewardsNumberCommand
                                }
                                    .Invoke(x => x.SetState(new SelrefenButtonState(
                                        ViewModel.CanLinkRewardsNumber
                                            ? SelrefenButtonStyle.Primary
                                            : SelrefenButtonStyle.Disabled, "Link my Rewards")))
                                    .Assign(out LinkRewardsNumberButton)
                                    .AsyncWrapped(),
                                RewardScreenSetupMode.EnterVerificationCode => new StackLayout
                                {
                                    Spacing = 16,
                                    Children =
                                    {
                                        new Button
                                        {
                                            // The verify button starts Disabled, and the
                                            // CanTryVerifyRewardsCode binding restyles it as soon
                                            // as SetBindings subscribes.
                                            Text = "Verify Code",
                                            Command = ViewModel.VerifyCodeCommand
                                        }
                                            .SetStyle(SelrefenButtonStyle.Disabled)
                                            .Assign(out VerifyCodeButton)
                                            .AsyncWrapped(),
                                        new Button
                                        {
                                            Text = "Resend Code",
                                            Command = ViewModel.ResendCodeCommand
                                        }
                                            .Assign(out ResendCodeButton)
                                            .SetStyle(SelrefenButtonStyle.Secondary)
                                            .AsyncWrapped(true),
                                        DialogLabel("Need to change your Rewards number?")
                                            .Invoke(x => x.TextDecorations = TextDecorations.Underline)
                                            .WithNativeTouchEffect(ViewModel.ChangeRewardsNumberCommand)
                                    }
                                }
                            },
                            DialogLabel("Having issues with Rewards?", true),
                            DialogLabel("support@clinic.example\r\n1800 555 010").Margins(
                                top: -12)
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Each call disposes the previous call's subscriptions before adding new ones, and it runs
        /// on every setup-mode rebuild. Every handler null-checks the control fields it
        /// uses.
        /// </summary>
        private void SetBindings()
        {
            // Clear disposes every earlier subscription, so after a rebuild no handler from the
            // old layout keeps running.
            _bindings.Clear();
            // The countdown sets both style and text; for example, 30 gives a Disabled "Resend
            // Code (30)", and 0 or less gives a Secondary "Resend Code".
            this.WhenAnyValue(x => x.ViewModel.SecondsUntilCanResendCode).Subscribe(x =>
                ResendCodeButton?.SetState(new SelrefenButtonState(x <= 0 ? SelrefenButtonStyle.Secondary : SelrefenButtonStyle.Disabled,
                    x <= 0 ? "Resend Code" : $"Resend Code ({x})")).FireAndForgetSafeAsync()).DisposeWith(_bindings);

            // This fires when CanLinkRewardsNumber or Mode changes and keeps the button's current
            // text, changing only its style.
            this.WhenAnyValue(x => x.ViewModel.CanLinkRewardsNumber, x => x.ViewModel.Mode).Subscribe(x =>
            {
                if (LinkRewardsNumberButton != null)
                    LinkRewardsNumberButton.SetState(new SelrefenButtonState(
                            x.Item1 ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled,
                            LinkRewardsNumberButton.Text))
                        .FireAndForgetSafeAsync();
            }).DisposeWith(_bindings);
            this.WhenAnyValue(x => x.ViewModel.CanTryVerifyRewardsCode).Subscribe(x =>
                VerifyCodeButton?.SetState(new SelrefenButtonState(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled,
                        "Verify Code"))
                    ?.FireAndForgetSafeAsync()).DisposeWith(_bindings);
            // Skip(1) drops the value emitted on subscribe, so no message shows before validation
            // has run; Failed shows the validation description and any other state clears it with
            // null.
            this.WhenAnyValue(x => x.ViewModel.RewardsValidation.State).Skip(1)
                .Select(x => x == ValidationState.Failed).Subscribe(x =>
                {
                    if (RewardsNumberEntry != null)
                        RewardsNumberEntry.ValidationMessage = x ? ViewModel.RewardsValidation.Description : null;
                }).DisposeWith(_bindings);
            this.WhenAnyValue(x => x.ViewModel.RewardsValidation.State).Skip(1)
                .Select(x => x == ValidationState.Failed).Subscribe(x =>
                {
                    if (RewardsNumberEntry != null)
                        RewardsNumberEntry.ValidationMessage = x ? ViewModel.RewardsValidation.Description : null;
                }).DisposeWith(_bindings);
            // Keeps the code entry's validation colour in step with the error flag after the
            // build, which set only the starting colour.
            this.WhenAnyValue(x => x.ViewModel.VerificationMessageIsError).Subscribe(x =>
            {
                if (VerificationCodeEntry != null)
                    VerificationCodeEntry.ValidationView.Colour =
                        x ? Styles.AppColours.SELREFENRed : Styles.AppColours.Accent;
            }).DisposeWith(_bindings);
            // A null message clears the validation text under the code entry.
            this.WhenAnyValue(x => x.ViewModel.VerificationCodeMessage).Subscribe(x =>
            {
                if (VerificationCodeEntry != null)
                    VerificationCodeEntry.ValidationMessage = x;
            }).DisposeWith(_bindings);
            // Null messages are skipped, and the 0.25 s throttle through ThrottleToUI means a
            // burst of new messages leads to a single refocus.
            this
                .WhenAnyValue(x => x.ViewModel.VerificationCodeMessage).WhereNotNull()
                .ThrottleToUI(_ => TimeSpan.FromSeconds(0.25))
                .Subscribe(x =>
                {
                    // This also covers a layout with no code entry, where VerificationCodeEntry is
                    // null.
                    if (VerificationCodeEntry?.Entry == null)
                        return;
                    VerificationCodeEntry.Entry.Focus();
                    VerificationCodeEntry.Entry.CursorPosition = 0;
                    // Selects the whole code so the user can type over it; for example, with the
                    // text "123456" the cursor goes to 0 and the selection length is 6, and with
                    // null text the length is 0.
                    VerificationCodeEntry.Entry.SelectionLength = VerificationCodeEntry.Entry.Text?.Length ?? 0;
                }).DisposeWith(_bindings);
            // There is no Skip here, so an entry already in the Passed state also loses focus
            // right after the bindings are set.
            this
                .WhenAnyValue(x => x.ViewModel.RewardsValidation.State)
                .Where(x => x == ValidationState.Passed).Subscribe(x =>
                {
                    RewardsNumberEntry?.Entry.Unfocus();
                }).DisposeWith(_bindings);
            // On each SetupMode change, after the 0.25 s throttle, the title and description from
            // TextForMode are handed to TransitionChangedLabels together with the labels from the
            // latest build.
            this.WhenAnyValue(x => x.ViewModel.SetupMode).ThrottleToUI(_ => TimeSpan.FromSeconds(0.25)).ObserveOn(SynchronizationContext.Current).Subscribe(async x =>
            {
                var (title, description) = ViewModel.TextForMode(x);
                new[]
                {
                    (TitleLabel, title),
                    (DescriptionLabel, description)
                }.TransitionChangedLabels().FireAndForgetSafeAsync();
            }).DisposeWith(_bindings);
        }

        /// <summary>
        /// Bold picks the Semibold font and large picks size 16 instead of 14, and the label and
        /// its text are both centered.
        /// </summary>
        public Label DialogLabel(string text, bool bold = false, bool large = false)
        {
            return new Label
            {
                Text = text,
                FontFamily = bold ? "Semibold" : "Regular",
                FontSize = (large ? 16 : 14)
            }.Center().TextCenter();
        }

        /// <summary>
        /// Gives both entry variants the same look; only the keyboard differs between callers.
        /// </summary>
        FormEntry DialogEntry(Keyboard keyboardType)
        {
            var entry = new FormEntry(false)
            {
                IsVisible = true
            };

            // MultiplyAlpha scales GreyBlue's alpha by 0.05, so a fully opaque GreyBlue becomes a
            // 5% tint.
            entry.Entry.BackgroundColor = Styles.AppColours.GreyBlue.MultiplyAlpha(0.05);
            entry.Entry.HorizontalTextAlignment = TextAlignment.Center;
            entry.Entry.FontFamily = "Semibold";
            entry.Entry.FontSize = 18;
            // Entered text is shown in upper case.
            entry.Entry.TextTransform = TextTransform.Uppercase;
            entry.Entry.Keyboard = keyboardType;
            entry.Entry.IsSpellCheckEnabled = false;
            // The Done return key applies to both the rewards number and the code entries.
            entry.Entry.ReturnType = ReturnType.Done;
            // Centers the validation message so it lines up with the centered entry text.
            entry.ValidationView.Label.HorizontalTextAlignment = TextAlignment.Center;
            return entry;
        }
    }
}
