/*
 * Builds a rewards-number dialog whose visible controls follow the view model's Mode: one grid
 * holds the title and description labels, a rewards-number entry and a verification-code entry
 * that share a row, and a stack of action buttons. The constructor must build the content before
 * it wires the bindings, because the reactive subscriptions reach the controls through fields that
 * SetContent assigns. The subscriptions map view-model state onto button styles, validation
 * messages, colours and focus. Each Mode change swaps the title text, refills the action stack and
 * shows one entry or none.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using BraraRen.Mobile.Core;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Resources;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog;
using BraraRen.Mobile.Core.Screens.Rewards.Views;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using OneOf;
using Prism.Services.Dialogs.Xaml;
using ReactiveUI;
using Sharpnado.Shadows;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinFastEntry.Behaviors;
using static BraraRen.Mobile.Core.Screens.Rewards.RewardsDialogMode;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public class RewardsNumberDialogView : BaseContentView<RewardsDialogViewModel>, IDialog
    {

        /// <summary>
        /// Assigned by the Assign calls in SetContent; null! only satisfies nullable checking until
        /// then.
        /// </summary>
        public Label TitleLabel = null!, DescriptionLabel = null!;
        public FormEntry RewardsNumberEntry = null!, VerificationCodeEntry = null!;
        public Button LinkRewardsNumberButton = null!, ResendCodeButton = null!, VerifyCodeButton = null!;

        /// <summary>
        /// Emptied at construction and refilled on every Mode change, so it holds only the buttons
        /// for the current mode.
        /// </summary>
        StackLayout ActionsStackLayout = null!;

        public RewardsNumberDialogView(RewardsDialogViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // Width is 0.8 of the dialog area, and the upward shift scales with SpacingMultiplier,
            // e.g. a multiplier of 1.5 moves the dialog 180 units up.
            DialogLayout.SetRelativeWidthRequest(this, 0.8);
            TranslationY = -120 * Styles.SpacingMultiplier;

            // SetContent has to run first, because SetBindings and the ToastAnchor line below read
            // the fields and the Frame it creates.
            SetContent();
            SetBindings();

            // Content is the Frame built in SetContent, so the anchor is the grid inside it; if
            // Content were not a Frame the cast would give null and this line would throw.
            viewModel.ToastAnchor = (Content as Frame)!.Content;
        }

        void SetBindings()
        {
            // Focuses the rewards-number field about 0.1 seconds after construction, marshalled to
            // the main thread because the continuation may run off the UI thread.
            var showViewWhenReady = Task.Delay(TimeSpan.FromSeconds(0.1))
                                        .ContinueWith(_ => Device.InvokeOnMainThreadAsync(() => RewardsNumberEntry.Entry.Focus()));

            // Item1 is CanLinkRewardsNumber and picks Primary or Secondary; Mode is observed as
            // well, so the text from TitleForLinkButton is refreshed when the mode changes even if
            // the flag does not.
            this.WhenAnyValue(x => x.ViewModel.CanLinkRewardsNumber, x => x.ViewModel.Mode)
                .Subscribe(x => LinkRewardsNumberButton.SetState(new(x.Item1 ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Secondary,
                                                                         ViewModel.TitleForLinkButton))
                                                       .FireAndForgetSafeAsync());


            // Only the style follows CanTryVerifyRewardsCode; the text stays the same.
            this.WhenAnyValue(x => x.ViewModel.CanTryVerifyRewardsCode)
                .Subscribe(x => VerifyCodeButton.SetState(new(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Secondary, "Verify Code"))
                                                .FireAndForgetSafeAsync());


            // Skip(1) drops the value WhenAnyValue emits on subscribe, so the initial state sets
            // no message; after that, Failed shows the Description and any other state clears it
            // to null.
            this.WhenAnyValue(x => x.ViewModel.RewardsValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .Subscribe(x => RewardsNumberEntry.ValidationMessage = x ? ViewModel.RewardsValidation.Description : null);

            this.WhenAnyValue(x => x.ViewModel.RewardsValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .Subscribe(x => RewardsNumberEntry.ValidationMessage = x ? ViewModel.RewardsValidation.Description : null);


            // Error messages get the red colour, and any other message gets the accent colour.
            this.WhenAnyValue(x => x.ViewModel.VerificationMessageIsError)
                .Subscribe(x => VerificationCodeEntry.ValidationView.Colour = x ? Styles.AppColours.SELREFENRed : Styles.AppColours.Accent);


            this.WhenAnyValue(x => x.ViewModel.VerificationCodeMessage)
                .Subscribe(x => VerificationCodeEntry.ValidationMessage = x);

            // Once a non-null message has settled for 0.25 seconds, the code field is focused and
            // its whole text selected, so the user can type a new code over the old one.
            this.WhenAnyValue(x => x.ViewModel.VerificationCodeMessage)
                .WhereNotNull()
                .ThrottleToUI<string?>(_ => TimeSpan.FromSeconds(0.25))
                .Subscribe(x =>
                           {
                               VerificationCodeEntry.Entry.Focus();
                               VerificationCodeEntry.Entry.CursorPosition = 0;
                               VerificationCodeEntry.Entry.SelectionLength = VerificationCodeEntry.Entry.Text.Length;
                           });

            // A passing rewards number releases focus from its field.
            this.WhenAnyValue(x => x.ViewModel.RewardsValidation.State)
                .Where(x => x == ValidationState.Passed)
                .Subscribe(x => RewardsNumberEntry.Entry.Unfocus());

            // Throttling folds rapid Mode changes into one layout pass, and ObserveOn the context
            // captured while the constructor runs keeps the handler on that thread.
            this.WhenAnyValue(x => x.ViewModel.Mode)
                .ThrottleToUI(_ => TimeSpan.FromSeconds(0.25))
                .ObserveOn(SynchronizationContext.Current!)
                .Subscribe(async x =>
                           {
                               var (title, description) = ViewModel.TextForMode(x);

                               Extensions.LabelExtensions.TransitionChangedLabels((TitleLabel, title),
                                                                                  (DescriptionLabel, description))
                                   .FireAndForgetSafeAsync();

                               // Cleared before re-adding so that buttons from the previous mode
                               // never stay behind.
                               ActionsStackLayout.Children.Clear();


                               // Adds the button's parent rather than the button itself, so the
                               // container that wraps the button in SetContent moves with it.
                               if (x is RewardsDialogMode.Default or SetNumberForMultipleMatch)
                                   ActionsStackLayout.Children.Add((View?) LinkRewardsNumberButton.Parent);


                               // OfType<View> drops any parent that is null or not a View.
                               if (x == RewardsDialogMode.EnterVerificationCode)
                                   ActionsStackLayout.Children.AddRange(new[] {VerifyCodeButton.Parent, ResendCodeButton.Parent}.OfType<View>());


                               // Example: EnterVerificationCode shows only the code entry with
                               // Verify and Resend; Default or SetNumberForMultipleMatch shows
                               // only the rewards entry with the link button; any other mode shows
                               // neither entry and no buttons.
                               VerificationCodeEntry.IsVisible = x == RewardsDialogMode.EnterVerificationCode;
                               RewardsNumberEntry.IsVisible = x is RewardsDialogMode.Default or RewardsDialogMode.SetNumberForMultipleMatch;

                               // Focus goes to the one visible entry; when none is visible,
                               // FirstOrDefault yields null and nothing is focused.
                               new[] {VerificationCodeEntry, RewardsNumberEntry}
                                  .FirstOrDefault(e => e.IsVisible)?.Entry.Focus();
                           });
        }


        void SetContent()
        {
            var rower = new Rower();
            var w = new Xamarin.Forms.Frame
                    {
                        Padding = new Thickness(20, 20, 20, 20),
                        HasShadow = false,
                    };


            // The glyph label at the top right runs CloseCommand. The verification entry uses
            // rower.Curr() instead of Next, so it sits in the same row as the rewards-number
            // entry, and only one of the two is visible at a time.
            var grid = new Grid
                       {
                           RowSpacing = 16,
                           Children =
                           {
                               new Label {Text = "circle-xmark", FontFamily = "fa6-regular"}
                                  .Right()
                                  .Top()
                                  .WithNativeTouchEffect(ViewModel.CloseCommand)
                                  .Margins(0, 0, 0, -6),
                               DialogLabel("", true, true).Assign(out TitleLabel).Row(rower.Next()),
                               DialogLabel("").Assign(out DescriptionLabel).Row(rower.Next()),
                               DialogEntry(Keyboard.Chat)
                                  .Assign(out RewardsNumberEntry)
                                  .Bind(FormEntry.TextProperty, nameof(ViewModel.RewardsNumber))
                                  .Row(rower.Next()),
                               DialogEntry(Keyboard.Numeric)
                                  .Assign(out VerificationCodeEntry)
                                  .Bind(FormEntry.TextProperty, nameof(ViewModel.VerificationCode))
                                  .Row(rower.Curr()),
                               new StackLayout
                               {
                                   Children =
                                   {
                                       new Button {Text = "Change Rewards Number", Command = ViewModel.LinkRewardsNumberCommand}
                                          .Assign(out LinkRewardsNumberButton)
                                          .AsyncWrapped(),
                                       new Button {Text = "Verify Code", Command = ViewModel.VerifyCodeCommand}
                                          .Assign(out VerifyCodeButton)
                                          .AsyncWrapped(),
                                       new Button {Text = "Resend Code", Command = ViewModel.ResendCodeCommand}
                                          .SetStyle(SelrefenButtonStyle.Secondary)
                                          .Assign(out ResendCodeButton)
                                          .AsyncWrapped(true)
                                   }
                               }.Top().Assign(out ActionsStackLayout).Row(rower.Next()),
                               DialogLabel("Having issues with Rewards?", true)
                                  .Invoke(x => x.TranslationY = 4).Row(rower.Next()),
                               DialogLabel("support@healthstore.example\r\n1800 000 000")
                                  .Invoke(x => x.TranslationY = -4)
                                  .Row(rower.Next())
                           }
                       };

            w.Content = grid.AutoStackRows();


            Content = w;
            // The stack starts empty, and the Mode subscription adds the buttons once the first
            // throttled Mode value arrives.
            ActionsStackLayout.Children.Clear();
        }

        /// <summary>
        /// Entries start hidden, and only the Mode subscription makes one visible. Text shows
        /// uppercase and centred, spell check is off, and the keyboard type comes from the caller.
        /// </summary>
        FormEntry DialogEntry(Keyboard keyboardType)
        {
            return new FormEntry(false) {IsVisible = false}.Invoke(entry =>
            {
                entry.Entry.BackgroundColor = Styles.AppColours.GreyBlue.MultiplyAlpha(0.05);
                entry.Entry.HorizontalTextAlignment = TextAlignment.Center;
                entry.Entry.FontFamily = "Semibold";
                entry.Entry.FontSize = 18;
                entry.Entry.TextTransform = TextTransform.Uppercase;
                entry.Entry.Keyboard = keyboardType;
                entry.Entry.IsSpellCheckEnabled = false;
                entry.Entry.ReturnType = ReturnType.Done;
                entry.ValidationView.Label.HorizontalTextAlignment = TextAlignment.Center;
            });
        }

        /// <summary>
        /// bold picks Semibold over Regular, large picks size 16 over 14, and the text is centred.
        /// </summary>
        public Label DialogLabel(string text, bool bold = false, bool large = false)
            => new Label {Text = text, FontFamily = bold ? "Semibold" : "Regular", FontSize = large ? 16 : 14}
              .Center()
              .TextCenter();
    }
}
