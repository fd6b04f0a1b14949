/*
 * Shows a feedback card over a dimmed backdrop and animates it between states driven by the bound
 * FeedbackViewModel's Mode. OnBindingContextChanged subscribes to Mode and routes each value to
 * TransitionPrompt, TransitionToFeedbackForm or DialogNotifier.Complete. The prompt card is built
 * once and then reused: later prompt modes slide it down, rewrite its label and button texts, and
 * slide it back up. The feedback form replaces the prompt inside the shared container, so
 * TransitionToFeedbackForm needs a prompt to have been shown first. Button commands are read from
 * the view model when each card is built.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using AiForms.Dialogs;
using AiForms.Dialogs.Abstractions;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Dashboard.Models;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;


namespace BraraRen.Mobile.Core.Screens.Dashboard.Views
{
    public class FeedbackDialogView : DialogView
    {
        /// <summary>
        /// Single host for whichever card is showing. Assigning its Content swaps the prompt card
        /// for the feedback form, and the backdrop colour set on it stays behind both.
        /// </summary>
        readonly ContentView _dialogContainer;

        /// <summary>
        /// _promptView stays null until the first prompt is built, and TransitionPrompt uses that
        /// null check to choose between building the card and animating the existing one.
        /// _feedbackFormView is set each time GetFeedbackForm runs.
        /// </summary>
        View? _promptView, _feedbackFormView;
        /// <summary>
        /// These are filled through Assign and InShadow when a card is built, so they can only be
        /// used after GetPromptView has run, which TransitionPrompt ensures. GetFeedbackForm
        /// reassigns all three to its own checkbox label and its Cancel and Submit buttons.
        /// </summary>
        Label _promptLabel = null!;
        Button _promptYesButton = null!, _promptNoButton = null!;

        /// <summary>
        /// Yields null for any other binding context type. In that case no Mode subscription is
        /// made and the cards are built without commands.
        /// </summary>
        FeedbackViewModel? ViewModel => BindingContext as FeedbackViewModel;

        public FeedbackDialogView()
        {
            // The dialog is centred rather than placed relative to the current page; the card
            // itself is pushed to the bottom by its own layout options.
            UseCurrentPageLocation = false;
            HorizontalLayoutAlignment = LayoutAlignment.Center;
            VerticalLayoutAlignment = LayoutAlignment.Center;

            // A black fill at 25% alpha is stretched over the whole dialog and acts as the dimmed
            // backdrop behind the card.
            Content = new ContentView { BackgroundColor = Color.Black.MultiplyAlpha(0.25) }
            .FillExpand()
            .Assign(out _dialogContainer);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Each FeedbackViewModel that arrives gets a fresh subscription. Its lifetime is tied
            // to that view model's Disposables, not to this view.
            if (ViewModel is not null)
            {
                // WhenAnyValue emits the current Mode as soon as it is subscribed, so the card for
                // the starting mode appears at once. ObserveOn uses the context captured now,
                // during the binding context change, so Mode changes raised on other threads still
                // touch the views on that context.
                ViewModel
                .WhenAnyValue(x => x.Mode)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(mode =>
                {
                    switch (mode)
                    {
                        // The task from TransitionPrompt is not awaited, so the switch returns at
                        // once and the animation runs on by itself.
                        case FeedbackMode.InitialPrompt:
                            TransitionPrompt("Did we manage your last order well?",
                                "It was great!",
                                "Not Really");
                            break;

                        case FeedbackMode.ReviewPrompt:
                            TransitionPrompt("Would you like to rate the app?",
                                "Yes sure",
                                "Not right now");
                            break;

                        case FeedbackMode.FeedbackPrompt:
                            TransitionPrompt("Would you like to tell us more?",
                                "Yes sure",
                                "Not right now");
                            break;

                        // Replaces the prompt card with the form. This dereferences _promptView,
                        // so a prompt mode must have come first.
                        case FeedbackMode.FeedbackGather:
                            TransitionToFeedbackForm();
                            break;

                        // Signals completion to the hosting AiForms dialog.
                        case FeedbackMode.Done:
                            DialogNotifier.Complete();
                            break;

                        default:
                            break;
                    }
                })
                .DisposeWith(ViewModel.Disposables);
            }
        }

        /// <summary>
        /// Builds the three-row prompt card and stores it in _promptView. The label and button
        /// texts are left empty here and filled by TransitionPrompt. The Yes, No and close commands
        /// are read from ViewModel at build time, so a card built while the binding context is not
        /// a FeedbackViewModel has buttons with no command.
        /// </summary>
        public View GetPromptView()
        {
            // The card is bottom-aligned with 40 units of bottom padding. IsClippedToBounds is off
            // so the star badge can overhang the card's top edge.
            return new Frame
            {
                HasShadow = false,
                Padding = 0,
                CornerRadius = 5,
                IsClippedToBounds = false,
                BackgroundColor = Color.White,
                Content = new Grid
                {
                    RowDefinitions = Rows.Define(
                        GridLength.Auto,
                        GridLength.Auto,
                        GridLength.Auto),
                    RowSpacing = 12,
                    Children =
                    {
                        new Frame
                        {
                            // The badge is a 48-unit square with corner radius 24, which makes it
                            // a circle. Its top margin of -24 lifts it by half its height, so it
                            // straddles the card's top edge.
                            HasShadow = false,
                            BackgroundColor = Color.FromHex("#F2F6E6"),
                            CornerRadius = 24,

                            Content = new CachedImage {Source = Images.RatingStarFilled, }.Size(24)
                            .Center(),
                        }.Size(48)
                        .Margins(28, -24, 28, 0)
                        .Top()
                        .CenterHorizontal(),

                        new Label
                        {
                            FontFamily = Fonts.Regular,
                            TextColor = Styles.Instance.AppColours.TextColour,
                            FontSize = 18
                        }.Margin(28, 0)
                        .Row(1)
                        .Assign(out _promptLabel),

                        new Grid
                        {
                            HeightRequest = 44,
                            ColumnDefinitions = Columns.Define(GridLength.Star, GridLength.Star),
                            ColumnSpacing = 16,

                            Children =
                            {
                                new Button { Command = ViewModel?.PromptNoResponseCommand, }
                                .SetStyle(SelrefenButtonStyle.Secondary)
                                .InShadow(out _promptNoButton)
                                .Fill(),

                                new Button { Command = ViewModel?.PromptYesResponseCommand, }
                                .SetStyle(SelrefenButtonStyle.Primary)
                                .InShadow(out _promptYesButton)
                                .Fill()
                                .Column(1)
                            }
                        }.Margin(28,0)
                        .Row(2),

                        new Label { Text = "\uF00D", FontFamily = Fonts.FontAwesome, TextColor = Styles.Instance.AppColours.GreyWeb, HorizontalTextAlignment = TextAlignment.Center, }
                        .Margins(0, 12, 14, 0)
                        .Height(16)
                        .Width(60)
                        .Top()
                        .End()
                        .WithNativeTouchEffect(ViewModel?.CancelCommand),
                    }
                }
            }
            .Bottom()
            .Paddings(0, 0, 0, 40)
            .Assign(out _promptView);
        }

        /// <summary>
        /// Builds the feedback form and stores it in _feedbackFormView. The Markup Bind calls
        /// without a named property target each control's default property: Text for the Editor and
        /// IsChecked for the CheckBox. They resolve against the inherited BindingContext, so they
        /// follow the view model, while the commands are captured once.
        /// </summary>
        View GetFeedbackForm()
        {
            // KeyboardView lays the content out in four rows: three sized to their content and a
            // fixed 44 for the buttons, matching the button grid's HeightRequest. The final
            // overlay spans all four rows and is visible only while IsBusy is true.
            return new Frame
            {
                HasShadow = false,
                Padding = 0,
                CornerRadius = 5,
                IsClippedToBounds = false,
                BackgroundColor = Color.White,
                Content = new KeyboardView
                {
                    RowDefinitions = Rows.Define(
                        GridLength.Auto,
                        GridLength.Auto,
                        GridLength.Auto,
                        44),
                    RowSpacing = 12,
                    Children =
                    {
                        new Frame
                        {
                            // This is the same overhanging badge as on the prompt card: a 48-unit
                            // circle pulled up 24 units by its negative top margin.
                            HasShadow = false,
                            BackgroundColor = Color.FromHex("#F2F6E6"),
                            CornerRadius = 24,
                            Content = new CachedImage {Source = Images.RatingStarFilled, }.Size(24)
                            .Center(),
                        }.Size(48)
                        .Margins(28, -24, 28, 0)
                        .Top()
                        .CenterHorizontal(),

                        new Grid
                        {
                            ColumnDefinitions = Columns.Define(GridLength.Star, GridLength.Star),
                            ColumnSpacing = 16,
                            RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto, GridLength.Auto),
                            RowSpacing = 16,
                            Children = {
                                    new Label
                                    {
                                        // The heading spans both columns of the inner grid. The
                                        // Editor below it also spans both columns and is fixed at
                                        // a height of 300.
                                        Text = "Your feedback will help us improve",
                                        FontFamily = Fonts.Semibold,
                                        TextColor = Styles.Instance.AppColours.TextColour,
                                        FontSize = 18
                                    }.Row(0)
                                    .ColumnSpan(2),

                                    new Label
                                    {
                                        Text = "Feedback message",
                                        FontFamily = Fonts.Semibold,
                                        TextColor = Styles.Instance.AppColours.TextColour,
                                        FontSize = 16
                                    }.Row(1)
                                    .Column(0),

                                    new Editor
                                    {
                                        Placeholder = "Tell us about your experience with the app,\nit will help us improve your future experience.\nIf your feedback relates to an order, please include the order number.",
                                        FontFamily = Fonts.Regular,
                                        TextColor = Styles.Instance.AppColours.TextColour,
                                        FontSize = 16
                                    }.Bind(nameof(ViewModel.FeedbackMessage))
                                    .InShadow(out Editor e)
                                    .Height(300)
                                    .ColumnSpan(2)
                                    .Row(2)
                            },
                        }.Row(1)
                        .Margin(28, 0),

                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 0,
                            Children = {
                                    new CheckBox { Color = Styles.Instance.AppColours.Accent, }
                                    .Bind(nameof(ViewModel.IsContactable))
                                    .CenterVertical(),

                                    new Label
                                    {
                                        Text = "Please contact me regarding my feedback",
                                        FontFamily = Fonts.Regular,
                                        TextColor = Styles.Instance.AppColours.TextColour,
                                        FontSize = 18
                                    }.Assign(out _promptLabel)
                                    .CenterVertical(),
                            }
                        }.Row(2)
                        .Margin(18, 0),

                        new Grid
                        {
                            HeightRequest = 44,
                            ColumnDefinitions = Columns.Define(GridLength.Star, GridLength.Star),
                            ColumnSpacing = 16,

                            Children =
                            {
                                new Button { Text = "Cancel", Command = ViewModel?.CancelCommand, }
                                .SetStyle(SelrefenButtonStyle.Secondary)
                                .InShadow(out _promptNoButton)
                                .Fill(),

                                new Button { Text = "Submit", Command = ViewModel?.SubmitFeedbackCommand, }
                                .SetStyle(SelrefenButtonStyle.Primary)
                                .InShadow(out _promptYesButton)
                                .Fill()
                                .Column(1)
                            }
                        }.Margin(28, 0)
                        .Row(3),

                        new Label { Text = "\uF00D", FontFamily = Fonts.FontAwesome, TextColor = Styles.Instance.AppColours.GreyWeb, HorizontalTextAlignment = TextAlignment.Center, }
                        .Margins(0, 12, 14, 0)
                        .Height(16)
                        .Width(60)
                        .Top()
                        .End()
                        .WithNativeTouchEffect(ViewModel?.CancelCommand),

                        new ContentView
                        {
                            BackgroundColor = Color.White.MultiplyAlpha(0.5),

                            Content = new ActivityIndicator
                            {
                                Color = Styles.Instance.AppColours.Accent,
                                IsRunning = true
                            }.Center()
                        }.FillExpand()
                        .RowSpan(4)
                        .Bind(VisualElement.IsVisibleProperty, nameof(ViewModel.IsBusy)),
                    }
                }
            }
            .Bottom()
            .Paddings(0, 0, 0, 40)
            .Assign(out _feedbackFormView);
        }

        /// <summary>
        /// Shows a prompt with the given texts. The first call builds the card in the container.
        /// Later calls slide the current card down by its own height over 350 ms, change the texts
        /// while it is off-screen, then slide it back.
        /// </summary>
        async Task TransitionPrompt(string promptText, string yesText, string noText)
        {
            // Any exception from building or animating is caught and dropped, so the caller, which
            // does not await this task, never sees a failure.
            try
            {
                // For example, InitialPrompt followed by FeedbackPrompt: the first takes the else
                // branch and builds the card, and the second animates the existing card.
                if (_promptView is not null)
                {
                    await _promptView.TranslateTo(0, _promptView.Height, 350, Easing.CubicInOut);
                }
                else
                {
                    // After this assignment _promptLabel and the two button fields refer to the
                    // new card's controls.
                    _dialogContainer.Content = GetPromptView();
                }

                // The texts are set before the slide-in, so the card comes back into view already
                // showing the new wording.
                _promptLabel.Text = promptText;
                _promptYesButton.Text = yesText;
                _promptNoButton.Text = noText;

                // Moving the card down by its height before animating makes it rise into place.
                // For a card 300 high, TranslationY goes from 300 to 0 over 350 ms with CubicInOut
                // easing.
                _promptView!.TranslationY = _promptView.Height;
                await _promptView.TranslateTo(0, 0, 350, Easing.CubicInOut);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Slides the prompt card out, replaces it with a freshly built form and slides the form
        /// up. Exceptions are not caught here, and _promptView must already be set.
        /// </summary>
        async Task TransitionToFeedbackForm()
        {
            // Awaiting the slide-out keeps the old card on screen for the full 350 ms before the
            // swap.
            await _promptView!.TranslateTo(0, _promptView.Height, 350, Easing.CubicInOut);
            _dialogContainer.Content = GetFeedbackForm();
            // The prompt's height is used as the form's starting offset because the form has only
            // just been assigned and may not be laid out yet.
            _feedbackFormView!.TranslationY = _promptView.Height;
            // The form ends at rest at TranslationY 0, in the same bottom-aligned position the
            // prompt had.
            await _feedbackFormView.TranslateTo(0, 0, 350, Easing.CubicInOut);
        }
    }
}
