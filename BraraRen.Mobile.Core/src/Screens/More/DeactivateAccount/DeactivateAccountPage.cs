/*
 * Shows the deactivation page, where the user retypes their surname and taps Confirm to deactivate
 * the account. SetContent builds the layout and stores references to the controls that change
 * later. SetBindings then subscribes those controls to view model state: CanProceed sets the
 * button style, UserLastName fills in the instruction text, and DidRequestDelete together with the
 * command's IsExecuting hide the back button, the explanation and the page body. The constructor
 * has to call SetContent before SetBindings.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.More.DeactivateAccount
{
    /// <summary>
    /// Header views, StatusBarColor, OuterContent, Disposables and ViewModel used below are
    /// inherited from the base page.
    /// </summary>
    public class DeactivateAccountPage : SelrefenDetailPage<DeactivateAccountViewModel>
    {
        /// <summary>
        /// Filled by Assign inside SetContent; the null-forgiving initialiser holds only because
        /// SetContent runs before anything reads these fields.
        /// </summary>
        private Button ProceedButton = null!;
        private Span LastNameSpan = null!;
        private StandardEntry NameEntry = null!;
        private double? _explanationTextHeight;
        private Label ExplanationTextLabel = null!;

        /// <summary>
        /// The view model passed to the base must already be usable here, because SetContent reads
        /// ViewModel.DeleteAccountCommand while building the button.
        /// </summary>
        public DeactivateAccountPage(DeactivateAccountViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            StatusBarColor = Color.White;
            HeaderBackgroundView.BackgroundColor = Color.White;
            // A red title and a primary-coloured back arrow on a white header set this page apart
            // from the other detail pages.
            TopHeaderLabel.TextColor = Styles.AppColours.SELREFENRed;
            TopHeaderLabel.Text = "Deactivate Account";
            TopHeaderBackButtonView.SetTextColour(Styles.AppColours.Primary);
            // The order matters: WhenAnyValue emits the current value as soon as it is subscribed,
            // so running SetBindings first would dereference controls that are still null.
            SetContent();
            SetBindings();
        }

        /// <summary>
        /// Each subscription fires once straight away with the current values, so the button style,
        /// back button and explanation are in their right starting state before any input.
        /// </summary>
        private void SetBindings()
        {
            // The button stays enabled as a command and only its style changes, so a tap while it
            // looks disabled still reaches DeleteAccount, which shows the surname prompt.
            this.WhenAnyValue(x => x.ViewModel.CanProceed)
                .Subscribe(x => ProceedButton.SetState(new SelrefenButtonState(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled, "Confirm")))
                .DisposeWith(Disposables);

            // Keeps the placeholder wording until the profile surname arrives.
            this.WhenAnyValue(x => x.ViewModel.UserLastName)
                .WhereNotNull()
                .Subscribe(x => LastNameSpan.Text = x)
                .DisposeWith(Disposables);

            // Hides and blocks the back button from the moment the command starts until the page
            // is left, because DidRequestDelete never goes back to false.
            this.WhenAnyValue(x => x.ViewModel.DidRequestDelete)
                .CombineLatest(
                    this.WhenAnyObservable(x => x.ViewModel.DeleteAccountCommand.IsExecuting),
                    (x, y) => x || y)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x =>
                {
                    // FadeTo only changes opacity, so the faded button would still take taps.
                    TopHeaderBackButtonView.FadeTo(x ? 0 : 1);
                    // Blocking input alongside the fade keeps an invisible back button from
                    // leaving the page partway through logout.
                    TopHeaderBackButtonView.InputTransparent = x;
                });

            // Collapses the long explanation while the entry has focus or deletion is under way,
            // leaving room for the entry and button above the keyboard.
            this.WhenAnyValue(x => x.NameEntry.IsFocused)
                .CombineLatest(
                    this.WhenAnyValue(x => x.ViewModel.DidRequestDelete),
                    this.WhenAnyObservable(x => x.ViewModel.DeleteAccountCommand.IsExecuting),
                    (x, y, z) => x || y || z)
                .ThrottleToUI(x => x ? TimeSpan.Zero : TimeSpan.Zero)
                .Subscribe(async x =>
                {
                    // Row 1 is GridLength.Auto, so a hidden label shrinks the row to zero height
                    // instead of leaving a blank gap.
                    ExplanationTextLabel.IsVisible = !x;
                });

            // Fades the whole page body once deletion is requested; the fade is never reversed on
            // this page.
            this.WhenAnyValue(x => x.ViewModel.DidRequestDelete)
                .Where(x => x)
                .Subscribe(_ => OuterContent.FadeTo(0));
        }

        /// <summary>
        /// The entry's text is bound by property name to EnteredLastName, so it only updates the
        /// view model when the page's BindingContext exposes that property. Assign writes each
        /// control into its field while the tree is built.
        /// </summary>
        private void SetContent()
        {
            // A ScrollView lets the long explanation scroll when the screen is small or
            // FontSizeMultiplier makes the text large. Rows 0–2 size to their content, and the
            // final Star row takes the remaining height, with the button pinned to its top.
            Content = new ScrollView
            {
                Content = new Grid
                {
                    RowSpacing = 0,
                    RowDefinitions = Rows.Define(
                        GridLength.Auto,
                        GridLength.Auto,
                        GridLength.Auto,
                        GridLength.Star),

                    Children =
                    {
                        new Label
                        {
                            // Instruction text sits in row 0 and the explanation in row 1 so that
                            // hiding the explanation pulls the entry and button up.
                            Padding = new Thickness(20, 20, 10, 0),
                            FontSize = 16 * Styles.FontSizeMultiplier
                        }
                        .FormattedText
                        (
                            new Span
                            {
                                Text = "Type '"
                            },
                            new Span
                            {
                                Text = "your last name",
                                FontFamily = "Semibold",
                            }.Assign(out LastNameSpan),
                            new Span
                            {
                                Text = "' in the box to confirm you wish to deactivate your account."
                            }
                        )
                        .Row(0),

                        new Label
                            {
                                Padding = new Thickness(20, 10),
                                FontSize = 16 * Styles.FontSizeMultiplier,
                                Text = "Once deactivated:\r\r\n•  You will not be able access your login, profile, or any contents, including scripts added to your account.\r\n•  Your medication reminders (if managed via braraRen) will not be sent.\r\n\r\nYour login and profile will not be removed. You will be able to request reactivation of your account if you wish to do so at a later time by contacting support on on 1800 555 010 (Monday - Friday, 8:30am - 5pm AEST).\r\n\r\n"
                            }
                            .Row(1)
                            .Assign(out ExplanationTextLabel),

                        new StandardEntry
                        {
                            FocusedBorderColor = Styles.AppColours.SELREFENRed
                        }
                        .Bind(Entry.TextProperty, nameof(ViewModel.EnteredLastName))
                        .Margins(20, 20, 20, 0)
                        .Row(2)
                        .Assign(out NameEntry),

                        new ContentView
                        {
                            BackgroundColor = Color.Transparent,
                            Content = new Button
                            {
                                Text = "Confirm",
                                Command = ViewModel.DeleteAccountCommand
                            }.Assign(out ProceedButton)
                            .AsyncWrapped()
                            .Margins(20, 10, 20, 10)
                        }
                        .Row(3)
                        .Top()
                    }
                }
            };
        }
    }
}
