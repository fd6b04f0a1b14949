/*
 * Shows a modal card that asks for a number, built from an NdssDialogViewModel once one is set as
 * the binding context. When the context changes, GetPromptView builds the card into the dimmed
 * container. The code then completes the dialog notifier through the view model's Dismiss
 * callback. It also subscribes to view-model values to restyle the continue button and the entry
 * border. GetPromptView must run before those subscriptions, because it assigns the button and
 * entry fields they use. The presentation and dismissal animations slide the card vertically and
 * do nothing until a card exists.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using AiForms.Dialogs.Abstractions;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Ndss
{
    public class NdssNumberDialogView : DialogView
    {
        /// <summary>
        /// Holds the dimmed backdrop and receives the prompt card when a view model is bound.
        /// </summary>
        private readonly ContentView _dialogContainer;
        /// <summary>
        /// Stays null until GetPromptView runs, so both animations return early if no view model
        /// was ever bound.
        /// </summary>
        private View _promptView;
        /// <summary>
        /// Assigned during GetPromptView, which must come before the CanContinue subscription
        /// restyles it.
        /// </summary>
        private Button ContinueButton;
        private StandardEntry Entry;

        /// <summary>
        /// Yields null when the binding context is any other type; then nothing is built or
        /// subscribed.
        /// </summary>
        private NdssDialogViewModel ViewModel => BindingContext as NdssDialogViewModel;

        public NdssNumberDialogView() : base()
        {
            HorizontalLayoutAlignment = LayoutAlignment.Fill;
            VerticalLayoutAlignment = LayoutAlignment.Fill;

            // The card's offset from the top comes from this top padding: 20 on Android and 60 on
            // other platforms.
            Content = new ContentView {BackgroundColor = Color.Black.MultiplyAlpha(0.25)}
                .Paddings(0, Device.RuntimePlatform == Device.Android ? 20 : 60, 0, 0)
                .FillExpand()
                .Assign(out _dialogContainer);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (ViewModel != null)
            {
                // Building the card first assigns ContinueButton and Entry, which the
                // subscriptions below dereference.
                _dialogContainer.Content = GetPromptView();

                IsCanceledOnTouchOutside = true;

                ViewModel.Dismiss = async () => { DialogNotifier.Complete(); };

                // The subscription is disposed with the view model's Disposables, so it lives as
                // long as the view model. It posts to whatever SynchronizationContext is current
                // when this method runs.
                ViewModel
                    .WhenAnyValue(x => x.CanContinue)
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(x => { ContinueButton.SetStyle(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled); })
                    .DisposeWith(ViewModel.Disposables);

                // A non-blank validation message turns the entry's focused border red; a blank or
                // null one restores the accent colour. There is no ObserveOn here, so the handler
                // runs wherever ValidationMessage changes.
                ViewModel
                    .WhenAnyValue(x => x.ValidationMessage)
                    .Select(x => !string.IsNullOrWhiteSpace(x))
                    .Select(x => x ? Styles.Instance.AppColours.SELREFENRed : Styles.Instance.AppColours.Accent)
                    .Subscribe(x => { Entry.FocusedBorderColor = x; })
                    .DisposeWith(ViewModel.Disposables);
            }
        }

        public override async void RunPresentationAnimation()
        {
            base.RunPresentationAnimation();

            if (_promptView is null)
                return;

            // The card starts two of its own heights below its resting place. For example, a card
            // 300 tall starts 600 down and then slides to 0 over 333 ms.
            _promptView.TranslationY = _promptView.Height * 2;
            // The entry is focused 100 ms after the card is moved off position, before the
            // slide-in starts.
            await Task.Delay(100);
            Entry.Focus();
            await _promptView.TranslateTo(0, 0, 333, Easing.CubicOut);
        }

        public override async void RunDismissalAnimation()
        {
            base.RunDismissalAnimation();

            if (_promptView is null)
                return;
            
            // The card slides down by one height over 250 ms. Because the method is async void,
            // callers do not wait for the slide to finish.
            await _promptView.TranslateTo(0, _promptView.Height, 250, Easing.CubicOut);
        }

        /// <summary>
        /// Content, InputTitle, Footer and Title are read once as fixed text, while Input and
        /// ValidationMessage are bound and track changes. Row 0 holds the title and a close glyph
        /// that runs CancelCommand. Row 1 holds the scrolling body and row 2 holds the buttons.
        /// </summary>
        public View GetPromptView()
        {
            return new Frame
                {
                    HasShadow = false,
                    Padding = 0,
                    CornerRadius = 5,
                    IsClippedToBounds = false,
                    BackgroundColor = Color.White,
                    Content = new Grid
                        {
                            RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto, GridLength.Auto),
                            RowSpacing = 12,
                            Children =
                            {
                                new ScrollView
                                    {
                                        // The validation label converts a blank or null message to
                                        // a single space, so the line keeps its height and the
                                        // layout does not shift as messages come and go.
                                        Orientation = ScrollOrientation.Vertical,
                                        Content = new StackLayout
                                            {
                                                Children =
                                                {
                                                    new Label {Text = ViewModel.Content}
                                                        .TextColor(Styles.Instance.AppColours.TextColour)
                                                        .FontSize(14)
                                                        .Margins(0, 0, 0, 18),
                                                    new Label {Text = ViewModel.InputTitle}
                                                        .TextColor(Styles.Instance.AppColours.TextColour)
                                                        .FontSize(14),
                                                    new StandardEntry
                                                        {
                                                            Keyboard = Keyboard.Numeric,
                                                            TextColor = Styles.Instance.AppColours.Primary,
                                                        }
                                                        .Bind(nameof(ViewModel.Input))
                                                        .Assign(out Entry),
                                                    new Label
                                                        {
                                                            TextColor = Styles.Instance.AppColours.SELREFENRed,
                                                            FontSize = 12
                                                        }
                                                        .Bind<Label, string, string>(nameof(ViewModel.ValidationMessage), BindingMode.OneWay, convert: x => string.IsNullOrWhiteSpace(x) ? " " : x),
                                                    new Label {Text = ViewModel.Footer}
                                                        .TextColor(Styles.Instance.AppColours.TextColour)
                                                        .FontSize(14)
                                                        .Margins(0, 4, 0, 0)
                                                }
                                            }
                                    }
                                    .Margin(16, 0)
                                    .Row(1),
                                new StackLayout().Invoke(x =>
                                    {
                                        // A Remove button wired to RemoveCommand is added above
                                        // Continue only when IsUpdate is true.
                                        if (ViewModel.IsUpdate)
                                        {
                                            x.Children.Add
                                            (
                                                new Button
                                                    {
                                                        IsVisible = ViewModel.IsUpdate,
                                                        Text = "Remove",
                                                        Command = ViewModel?.RemoveCommand
                                                    }
                                                    .Margin(16, 0)
                                                    .Height(44)
                                                    .FillHorizontal()
                                                    .SetStyle(SelrefenButtonStyle.Destructive)
                                                    .AsyncWrapped()
                                            );
                                        }

                                        // The caption reads "Update" when the configuration
                                        // already has an NDSS number, and "Continue" otherwise.
                                        // The CanContinue subscription sets its style afterwards.
                                        x.Children.Add
                                            (
                                                new Button
                                                    {
                                                        Text = ViewModel.Configuration.ExistingNdssNumber != null ? "Update" : "Continue",
                                                        Command = ViewModel?.ContinueCommand
                                                    }
                                                    .Margin(16, 0)
                                                    .Height(44)
                                                    .FillHorizontal()
                                                    .Assign(out ContinueButton)
                                                    .AsyncWrapped()
                                            );
                                    })
                                    .Top()
                                    .Row(2),
                                new Label
                                    {
                                        Text = ViewModel.Title,
                                        FontFamily = "Semibold",
                                        FontSize = 18
                                    }.TextColor(Styles.Instance.AppColours.TextColour)
                                    .Margin(16, 12)
                                    .Top()
                                    .Start()
                                    .Row(0),
                                new Label
                                    {
                                        Text = "\uf00d",
                                        FontFamily = "fa6-regular",
                                        TextColor = Styles.Instance.AppColours.GreyWeb,
                                        FontSize = 18,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        BackgroundColor = Color.Transparent
                                    }
                                    .Size(40)
                                    .Top()
                                    .End()
                                    .WithNativeTouchEffect(ViewModel.CancelCommand)
                            }
                        }
                }
                .Top()
                .Margin(16, 0)
                .Paddings(0, 0, 0, 20)
                .Assign(out _promptView);
        }
    }
}
