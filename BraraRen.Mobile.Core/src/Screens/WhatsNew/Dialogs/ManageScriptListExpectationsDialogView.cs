/*
 * Shows a dimmed full-screen overlay with a white card pinned to its bottom, which slides up on
 * presentation and down on dismissal. The constructor builds only the dim layer. The card is built
 * once the binding context becomes a ManageScriptListExpectationsDialogViewModel, because the
 * card's button and close glyph bind to that view model's commands. At the same point the view
 * model's Dismiss is pointed at DialogNotifier.Complete, so either command closes the dialog.
 * GetPromptView stores the card in _promptView, and both animations act on it and return early
 * while it is still null.
 */
using System;
using System.Threading.Tasks;
using AiForms.Dialogs.Abstractions;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using Sharpnado.MaterialFrame;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using XamarinCommunityToolkitStyles.State;
using XamarinCommunityToolkitStyles.State.StateCardView;
using XamarinCommunityToolkitStyles.State.StateViews;
using static Xamarin.Essentials.Permissions;
using View = Xamarin.Forms.View;

namespace BraraRen.Mobile.Core.Screens.WhatsNew.Dialogs
{
    public class ManageScriptListExpectationsDialogView : DialogView
    {
        /// <summary>
        /// Full-screen dim layer. Its Content is swapped for a newly built card on every qualifying
        /// binding-context change.
        /// </summary>
        private readonly ContentView _dialogContainer;
        /// <summary>
        /// Assigned only by GetPromptView through Assign, so it stays null until a view model is
        /// bound.
        /// </summary>
        private View? _promptView;

        /// <summary>
        /// Null whenever the binding context is missing or of another type, because of the `as`
        /// cast.
        /// </summary>
        private ManageScriptListExpectationsDialogViewModel ViewModel => BindingContext as ManageScriptListExpectationsDialogViewModel;
        
        public ManageScriptListExpectationsDialogView()
        {
            // Filling both directions lets the dim layer cover the whole dialog area.
            HorizontalLayoutAlignment = LayoutAlignment.Fill;
            VerticalLayoutAlignment = LayoutAlignment.Fill;
            
            // Black at 25% alpha dims whatever is behind. The top padding is 20 on Android and 60
            // elsewhere, which keeps the card away from the top edge. Assign stores this
            // ContentView in the readonly field from inside the constructor.
            Content = new ContentView { BackgroundColor = Color.Black.MultiplyAlpha(0.25) }.Paddings(0, Device.RuntimePlatform == "Android" ? 20 : 60, 0, 0).FillExpand()
                .Assign(out _dialogContainer);
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A non-matching binding context leaves the previous card, Dismiss hook and cancel
            // setting as they were.
            if (ViewModel is not null)
            {
                // Builds a fresh card and overwrites _promptView, so the animations always act on
                // the card currently shown.
                _dialogContainer.Content = GetPromptView();
                IsCanceledOnTouchOutside = true;
                // Overwrites any Dismiss the caller set. WhatsNewViewModel leaves Dismiss unset,
                // so this hook is what both DismissCommand and ContinueCommand await.
                ViewModel.Dismiss = async () =>
                {
                    // The lambda is async but awaits nothing, so the returned task has completed
                    // by the time Complete returns.
                    DialogNotifier.Complete();
                };
            }
        }

        #region Animations
        public override async void RunPresentationAnimation()
        {
            base.RunPresentationAnimation();

            if (_promptView == null) return;
            // Starts the card two of its own heights below its resting place, so it begins out of
            // view.
            _promptView.TranslationY = _promptView.Height * 2;
            await Task.Delay(100);
            // Slides up over 333 ms. On Android it comes to rest 16 units lower than on other
            // platforms.
            await _promptView.TranslateTo(0, Device.RuntimePlatform == "Android" ? 16 : 0, 333, Easing.CubicOut);
        }

        /// <summary>
        /// Being async void, this returns to its caller at the first await, before the slide has
        /// finished.
        /// </summary>
        public override async void RunDismissalAnimation()
        {
            base.RunDismissalAnimation();
            if (_promptView == null) return;
            // Moves the card down by one height over 250 ms.
            await _promptView.TranslateTo(0, _promptView.Height, 250, Easing.CubicOut);
        }
        #endregion Animations
        
        #region View

        /// <summary>
        /// The grid has one star column and three auto rows. The close glyph sets no Row, so it
        /// sits in row 0 at the top end. The title is in row 1 and the scrollable body in row 2.
        /// The finished Frame is pinned to the bottom with 20 units of bottom padding. ViewModel is
        /// dereferenced for both commands, so this must only run while a matching view model is
        /// bound.
        /// </summary>
        public View GetPromptView() => new Frame
        {
            HasShadow = false,
            Padding = 0,
            CornerRadius = 20,
            IsClippedToBounds = false,

            BackgroundColor = Color.White,

            Content = new Grid()
            {
                ColumnDefinitions = Columns.Define(
                    Xamarin.Forms.GridLength.Star),
                
                RowDefinitions = Rows.Define(
                    Xamarin.Forms.GridLength.Auto,
                    Xamarin.Forms.GridLength.Auto,
                    Xamarin.Forms.GridLength.Auto),

                RowSpacing = 12,
                Children =
                {
                    
                    new ScrollView
                    {
                        // The intro text, the to-do rows, the closing text and the button all
                        // scroll together when they are taller than the space left.
                        Orientation = ScrollOrientation.Vertical,

                        Content = new StackLayout
                        {
                            Children =
                            {
                                new Label()
                                {
                                    // Plain Text here. The closing label below instead goes
                                    // through ToFormattedStringFromMarkdownString at size 16, so
                                    // its starred phrases become formatted spans.
                                    Text = "With the major medication upgrade, we've had to reset some of your " +
                                           "settings. Please take a moment to:",
                                    TextColor = Styles.Instance.AppColours.Primary,
                                    FontSize = 16,
                                }.Margins(0, 0, 0, 20),
                               
                               GetToDoView("\uF271", "Set your days of supply"),
                               GetToDoView("\uF8FA", "Turn-on your medication reminders"),
                               GetToDoView("\uF660", "Explore the new way your scripts have been organised"),

                                


                                new Label()
                                {
                                    FormattedText = ("You’ll find this information under *'What’s new'* in the *‘More’* " +
                                           "menu.\r\n\r\nQuestions? Your pharmacist is ready to assist!\r\n\r\nEnjoy your " +
                                           "new look medications!").ToFormattedStringFromMarkdownString(16),
                                              TextColor = Styles.Instance.AppColours.Primary,
                                            FontSize = 16,
                                }.Margins(0, 0, 0, 20),

                                new Button()
                                {
                                    Text = "Show me myMeds!",
                                    Command = ViewModel.ContinueCommand,
                                }.Font("Bold", 18)
                                    .SetStyle(SelrefenButtonStyle.Primary)
                                    .Margins(0, 0, 0, 16)
                            },
                        }
                    }.Margin(16,4).Row(2),
                    
                    new Label
                    {
                        Text = "Please update your medication settings",
                        TextColor = Styles.Instance.AppColours.Accent
                    }.Font("Semibold", 28)
                        .Margin(16, 0)
                        .Top()
                        .Start()
                        .Row(1),
                    
                    new Label
                    {
                        Text = "\uF00D",
                        FontFamily = "fa6-regular",
                        FontSize = 24,
                        TextColor = Styles.Instance.AppColours.GreyWeb,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        BackgroundColor = Color.Transparent,
                    }.Size(40)
                        .Margins(0, 16, 16, 0)
                        .Top()
                        .End()
                        .WithNativeTouchEffect(ViewModel.DismissCommand),
                    
                }
            }
        }
            .Bottom()
                .Paddings(0, 0, 0, 20)
                .Assign(out _promptView);
        
        /// <summary>
        /// Builds one to-do row. The Auto column sizes to the icon tile and the Star column gives
        /// the text the remaining width. A null icon becomes an empty string. Each row adds 16
        /// units of bottom margin to separate it from the next.
        /// </summary>
        public Grid GetToDoView(string icon, string text) =>
            new Grid()
            {
                ColumnDefinitions = Columns.Define(
                    Xamarin.Forms.GridLength.Auto,
                    Xamarin.Forms.GridLength.Star),
                
                ColumnSpacing = 16,
                
                Children =
                {
                                        
                    new Frame()
                    {
                        // The tile is 45 by 45 with rounded corners. The glyph is centred in the
                        // fa6-regular font at 18. Top alignment keeps the tile at the top of the
                        // row when the text wraps onto several lines.
                        CornerRadius = 10,
                        BackgroundColor = Styles.Instance.AppColours.SELREFENGrassLight,

                        Content = new Label()
                        {
                            Text = icon ?? "",
                            TextColor = Styles.Instance.AppColours.Accent
                        }.Font("fa6-regular", 18)
                            .Center()
                            .TextCenter()
                        
                    }.Size(45)
                        .Top()
                        .Column(0),
                    
                    new Label
                    {
                        Text = text,
                        TextColor = Styles.Instance.AppColours.TextColour
                    }.Font("Semibold", 18)
                        .CenterVertical()
                        .TextCenterVertical()
                        .Column(1)
                }
            }.Margins(0, 0, 0, 16);

        #endregion View
    }
}
