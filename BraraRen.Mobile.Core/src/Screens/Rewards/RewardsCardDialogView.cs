/*
 * Shows a rewards card as a full-screen dialog over a dimmed backdrop. When the binding context
 * becomes a RewardsCardViewModel, the view links the model's close request to completing the
 * dialog. It then builds the card layout and slides it up from the bottom edge. Every button and
 * label in the layout takes its value by binding to a view-model member looked up by name, so
 * renaming one of those members breaks the binding without a compile error.
 */
using AiForms.Dialogs.Abstractions;
using FFImageLoading.Forms;
using Humanizer;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Style;
using Prism.Services.Dialogs;
using Serilog;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    /// <summary>
    /// Built as an AiForms DialogView, so the dialog ends through DialogNotifier rather than
    /// through Prism's dialog result.
    /// </summary>
    public class RewardsCardDialogView : DialogView
    {
        /// <summary>
        /// The dimmed backdrop. TransitionContent swaps its Content for the card layout, and its
        /// Height sets where the slide starts.
        /// </summary>
        private readonly ContentView _dialogContainer;
        /// <summary>
        /// Stays null until the first transition, and each later transition points it at the newly
        /// built grid.
        /// </summary>
        private View? _dialogContent;
        /// <summary>
        /// Null when the binding context is any other type, and then OnBindingContextChanged does
        /// nothing beyond the base call.
        /// </summary>
        private RewardsCardViewModel? ViewModel => BindingContext as RewardsCardViewModel;

        public RewardsCardDialogView()
        {
            // Fills the whole screen so the dimmed backdrop covers everything behind the card.
            UseCurrentPageLocation = false;
            HorizontalLayoutAlignment = LayoutAlignment.Fill;
            VerticalLayoutAlignment = LayoutAlignment.Fill;

            // Black at 25% alpha dims the page beneath while keeping it visible.
            var ui = new ContentView
            {
                BackgroundColor = Color.Black.MultiplyAlpha(0.25)
            }.FillExpand().Assign(out _dialogContainer);

            Content = ui;
        }

        /// <summary>
        /// async void because this is an overridden event hook; exceptions from the transition are
        /// caught inside TransitionContent.
        /// </summary>
        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            
            // The pattern match copies the view model into a local, so the handler and the
            // transition both act on the same object.
            if(ViewModel is { } viewModel)
            {
                // A handler is added each time the binding context becomes a RewardsCardViewModel,
                // so rebinding the same view model adds another one.
                viewModel.CloseRequested += (_,_) => DialogNotifier.Complete();
                // Because the method is async void, the framework's call returns before the 500 ms
                // slide has finished.
                await TransitionContent();
            }
        }

        /// <summary>
        /// Builds a new grid on each call, and its bindings resolve against the binding context
        /// this view passes down. The Star row takes the leftover height, which pushes the close
        /// button, the card and the action buttons to the bottom of the screen.
        /// </summary>
        Xamarin.Forms.Grid GetContent()
        {
            return new Grid
            {
                RowDefinitions = Rows.Define(Star, Auto, Auto, Auto),
                RowSpacing = 0,
                Children =
                {
                    new Button
                    {
                        // Setting the size to 44 with a corner radius of 22, which is half of 44,
                        // makes the close button a circle.
                        Text="X" ,
                        BackgroundColor=Color.White,
                        TextColor=Color.Black,
                        FontSize=20,
                        CornerRadius=22,
                    }.Size(44).Margins(0,0,0,12).Bind(Button.CommandProperty, nameof(RewardsCardViewModel.CloseCommand)).Row(1).Center(),
                    LoyaltyCardFrame().Bottom().Row(2),
                    new StackLayout
                    {
                        BackgroundColor=Color.White,
                        Children =
                        {
                            new Xamarin.Forms.Button()
                            {
                                // Both action buttons share the same styling and image, and differ
                                // only in their text and bound command.
                                BackgroundColor= Color.White,
                                ImageSource= Images.RewardsCard,
                                Text= "Change Rewards Card",
                                TextColor= Styles.Instance.AppColours.TextColour,
                                BorderColor = Styles.Instance.AppColours.TextColour,
                                CornerRadius= 5,
                                BorderWidth= 1,
                                FontFamily= "Semibold",
                                FontSize = 14,
                            }.Margin(26,0).Height(40).FillHorizontal().Bind(Button.CommandProperty, nameof(RewardsCardViewModel.ChangeRewardsCardCommand)),

                            new Xamarin.Forms.Button()
                            {
                                BackgroundColor= Color.White,
                                ImageSource= Images.RewardsCard,
                                Text= "Rewards Settings",
                                TextColor= Styles.Instance.AppColours.TextColour,
                                BorderColor = Styles.Instance.AppColours.TextColour,
                                CornerRadius= 5,
                                BorderWidth= 1,
                                FontFamily= "Semibold",
                                FontSize = 14,
                            }.Margin(26,0).Height(40).FillHorizontal().Bind(Button.CommandProperty, nameof(RewardsCardViewModel.GotoSettingsCommand)),


                        }
                    }.Margins(0,-6,0,0).Paddings(0,8,0,40).Row(3)
                }
            };
        }

       

        /// <summary>
        /// Replaces the container's content and then animates it. Each call rebuilds the layout, so
        /// a second binding change restarts the slide with fresh controls.
        /// </summary>
        async Task TransitionContent()
        {
            try
            {


                // Assign stores the same grid instance in _dialogContent, so the translation and
                // animation below act on the grid that is actually shown.
                _dialogContainer.Content = GetContent().Assign(out _dialogContent);
                // Starting offset equals the container height, so the content begins just below
                // the visible area and slides up. If the container has no layout yet, Height is -1
                // and the slide barely moves.
                _dialogContent.TranslationY = _dialogContainer.Height;

                // 500 ms slide to its resting position.
                await _dialogContent.TranslateTo(0, 0, 500, Easing.CubicInOut);
            }
            catch(Exception)
            {
                // Breaks into an attached debugger only; without one the failure is swallowed and
                // the dialog may stay empty.
                System.Diagnostics.Debugger.Break();
            }
        }

       

        
       

        /// <summary>
        /// The white card frame stacks three things: the card image, the rewards number drawn as a
        /// barcode, and the same number as plain accent-coloured text. Both labels bind to
        /// RewardsNumber.
        /// </summary>
        Frame LoyaltyCardFrame()
        {
            // The barcode label wraps the number in asterisks, which Code 39 barcode fonts use as
            // start and stop characters. For example, a number of 1234 renders from the text
            // *1234*.
            return new Frame()
            {
                CornerRadius = 10,
                BackgroundColor = Color.White,
                Padding = new Thickness(0, 20).Multiply(Styles.SpacingMultiplier),
                Content = new StackLayout
                {
                    Children =
                    {
                        LoyaltyCard(),
                        new Label
                        {
                            FontFamily="LibreBarcode39-Regular",
                            FontSize=60,
                        }.Center().TextCenter().Margins(2,10,2,-20).Bind(Label.TextProperty, nameof(RewardsCardViewModel.RewardsNumber), convert: (string x)=> $"*{x}*"),
                        new Label
                        {
                            TextColor = Styles.Instance.AppColours.Accent,
                            FontAttributes=FontAttributes.Bold,
                            FontSize = 16,
                        }.Center().TextCenter().Bind(Label.TextProperty, nameof(RewardsCardViewModel.RewardsNumber)),
                    }
                }
            };
        }

        /// <summary>
        /// Gives the card image a fixed height of 180 with AspectFit, so its width follows the
        /// image's proportions inside the rounded frame.
        /// </summary>
        private View LoyaltyCard()
        {
            return new Frame
            {
                CornerRadius = 10,
                Content = new CachedImage
                {
                    Source = Images.RewardsCard,
                    HeightRequest = 180,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                }
            };
        }
    }
}
