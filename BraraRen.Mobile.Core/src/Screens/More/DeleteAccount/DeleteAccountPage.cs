/*
 * Builds a page where the user confirms account cancellation by typing their last name into an
 * entry bound to the view model's EnteredLastName, then pressing a Confirm button wired to
 * DeleteAccountCommand. SetContent creates the controls and stores them in fields, and SetBindings
 * then subscribes to view model properties that drive those controls. The bindings restyle the
 * button from CanProceed and put the user's last name into the prompt. While deletion is requested
 * or running, they hide and disable the back button and hide the explanation text, and once
 * deletion is requested they fade the whole content out.
 */
using System;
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
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.DeleteAccount
{
    public class DeleteAccountPage : SelrefenDetailPage<DeleteAccountViewModel>
    {
        public DeleteAccountPage(DeleteAccountViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // The header is recoloured to white with a red title and a primary-coloured back
            // button.
            this.StatusBarColor = Color.White;
            this.HeaderBackgroundView.BackgroundColor = Color.White;

            this.TopHeaderLabel.TextColor = this.Styles.AppColours.SELREFENRed;
            this.TopHeaderLabel.Text = "Cancel Account";
            this.TopHeaderBackButtonView.SetTextColour(this.Styles.AppColours.Primary);

            // SetContent must run first: the bindings dereference the controls assigned during
            // layout, and those fields stay null until it has run.
            this.SetContent();

            this.SetBindings();
        }

        /// <summary>
        /// These fields are filled through Assign while SetContent builds the layout, so the
        /// bindings can reach the controls later.
        /// </summary>
        private Button ProceedButton;

        private Span LastNameSpan;
        private StandardEntry NameEntry;

        private Label ExplanationTextLabel;

        private void SetBindings()
        {
            // The button shows the Destructive style when CanProceed is true and the Disabled
            // style otherwise, keeping the "Confirm" text in both.
            this.WhenAnyValue(x => x.ViewModel.CanProceed)
                .Subscribe(x => this.ProceedButton.SetState(new SelrefenButtonState(x ? SelrefenButtonStyle.Destructive : SelrefenButtonStyle.Disabled, "Confirm"))).DisposeWith(this.Disposables);
            
            // WhereNotNull leaves the placeholder "your last name" in the prompt until the view
            // model supplies a real name.
            this.WhenAnyValue(x => x.ViewModel.UserLastName)
                .WhereNotNull()
                .Subscribe(x => this.LastNameSpan.Text = x).DisposeWith(this.Disposables);

            // Back navigation is blocked while a delete is either requested or still executing:
            // the button fades to 0 and InputTransparent stops taps. ObserveOn uses the context
            // captured when this runs in the constructor, so the fade and property change happen
            // there.
            this.WhenAnyValue(x => x.ViewModel.DidRequestDelete)
                .CombineLatest(this.WhenAnyObservable(x => x.ViewModel.DeleteAccountCommand.IsExecuting),
                    (x, y) => x || y)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x =>
                {
                    TopHeaderBackButtonView.FadeTo(x ? 0 : 1);
                    TopHeaderBackButtonView.InputTransparent = x;
                });
            
            // The explanation is hidden while the entry has focus, which leaves room for the
            // keyboard, and also while deletion is requested or running. With CombineLatest,
            // nothing is emitted until all three sources have produced a value.
            this.WhenAnyValue(x => x.NameEntry.IsFocused)
                .CombineLatest(this.WhenAnyValue(x => x.ViewModel.DidRequestDelete),
                    this.WhenAnyObservable(x => x.ViewModel.DeleteAccountCommand.IsExecuting),
                    (x, y, z) => x || y || z)
                .ThrottleToUI(x => x ? TimeSpan.Zero : TimeSpan.Zero)
                .Subscribe(async x =>
                {
                    ExplanationTextLabel.IsVisible = !x;
                });
            
            // Only true values pass, so the content fades out once a delete is requested; nothing
            // here fades it back in.
            this.WhenAnyValue(x => x.ViewModel.DidRequestDelete)
                .Where(x => x)
                .Subscribe(_ =>
                {
                    this.OuterContent.FadeTo(0);
                });
        }

        private void SetContent()
        {
            // The layout is a scroll view over a four-row grid: prompt, explanation, entry, then a
            // star-sized row with the button aligned to its top.
            this.Content = new ScrollView
            {
                Content = new Grid
                {
                    RowSpacing = 0,
                    
                    RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Star),

                    Children =
                    {
                        //Top heading
                        new Label
                        {
                            // The middle span is captured as LastNameSpan so only that part of the
                            // sentence is replaced by the user's name.
                            Padding = new Thickness(20,20, 10,0),
                            FontSize = 16d * this.Styles.FontSizeMultiplier,
                            FormattedText = new FormattedString
                            {
                                Spans =
                                {
                                    new Span{Text = "Type '"},
                                    new Span{Text = "your last name", FontFamily = "Semibold"}.Assign(out this.LastNameSpan),
                                    new Span{Text = "' in the box to confirm you wish to cancel your account."},
                                }
                            }
                        }.Row(0),

                        new Label
                        {
                            Padding = new Thickness(20, 10),
                            FontSize = 16d * this.Styles.FontSizeMultiplier,
                            Text = "Once cancelled:\r" +
                             "\r\n" +
                             "•  You won't be able to reactivate your account.\r\n" +
                             "•  Your login and profile will be removed.\r\n" +
                             "•  Your rewards account will be cancelled and you won't be able to use your rewards points.\r\n" +
                             "•  Your medication reminders (if managed via braraRen) will not be sent.\r\n" +
                             "\r\n" +
                             "It may take up to 30 days for your rewards account to be cancelled.\r\n"
                        }.Assign(out this.ExplanationTextLabel).Row(1),

                        new StandardEntry
                        {
                            FocusedBorderColor = this.Styles.AppColours.SELREFENRed
                        }.Margins(20, 20f,20f,0)
                            .Row(2)
                            .Bind(Entry.TextProperty, nameof(ViewModel.EnteredLastName)).Assign(out this.NameEntry),
                        
                        new ContentView
                        {
                            BackgroundColor = Color.Transparent,
                            Content = new Button
                            {
                                Text = "Confirm",
                                Command = this.ViewModel.DeleteAccountCommand
                            }.Assign(out this.ProceedButton).AsyncWrapped()
                             .Margins(20, 10, 20, 10)
                        }.Row(3)
                         .Top()
                    }
                    
                }
            };
        }
    }
}
