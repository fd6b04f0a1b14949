/*
 * Shows a bottom-sheet dialog on top of a dimmed full-screen backdrop. The constructor builds only
 * the backdrop. Once an InfoSheetDialogViewModel becomes the binding context, the view builds the
 * sheet from its Configuration and places it in the backdrop. It also lets a tap outside cancel
 * the dialog and points the view model's Dismiss at DialogNotifier.Complete. The presentation
 * animation slides the sheet up from below, and the dismissal animation slides it down by its own
 * height. The close glyph runs DismissCommand and the continue button runs ContinueCommand.
 */
using System;
using System.Threading.Tasks;
using AiForms.Dialogs.Abstractions;
using Humanizer;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.InfoSheet;

public class InfoSheetDialogView : DialogView
{
    /// <summary>
    /// Created once in the constructor; its Content is replaced with a newly built sheet each time
    /// a matching view model is bound.
    /// </summary>
    private readonly Xamarin.Forms.ContentView _dialogContainer;

    /// <summary>
    /// The sheet last built by GetPromptView, assigned through Assign; it stays null until a view
    /// model is bound, and both animations then return early.
    /// </summary>
    private Xamarin.Forms.View _promptView;

    /// <summary>
    /// Null whenever the binding context is anything other than an InfoSheetDialogViewModel.
    /// </summary>
    private InfoSheetDialogViewModel ViewModel => BindingContext as InfoSheetDialogViewModel;

    public InfoSheetDialogView()
    {
        HorizontalLayoutAlignment = LayoutAlignment.Fill;
        VerticalLayoutAlignment = LayoutAlignment.Fill;

        // Black at 25% opacity behind the sheet; the top padding is 20 on Android and 60 on other
        // platforms.
        Content = new Xamarin.Forms.ContentView
            {
                BackgroundColor = Color.Black.MultiplyAlpha(0.25)
            }
            .Paddings(0, Device.RuntimePlatform == "Android" ? 20 : 60, 0, 0)
            .FillExpand()
            .Assign(out _dialogContainer)
        ;
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // GetPromptView reads ViewModel.Configuration, so the sheet is only built once a matching
        // view model is present.
        if (ViewModel != null)
        {
            _dialogContainer.Content = GetPromptView();

            IsCanceledOnTouchOutside = true;

            // The view model awaits this delegate before completing its Result, so closing and
            // continuing both finish the dialog through DialogNotifier.
            ViewModel.Dismiss = async () =>
            {
                DialogNotifier.Complete();
            };
        }
    }

    public override async void RunPresentationAnimation()
    {
        base.RunPresentationAnimation();

        if (_promptView == null)
            return;

        // Puts the sheet two heights below its resting place; for example, a 300-high sheet starts
        // 600 down and then slides to 0 over 333 ms.
        _promptView.TranslationY = _promptView.Height * 2;

        await Task.Delay(100);

        await _promptView.TranslateTo(0, 0, 333, Easing.CubicOut);
    }

    public override async void RunDismissalAnimation()
    {
        base.RunDismissalAnimation();

        if (_promptView == null)
            return;

        // Moves the sheet one height down, e.g. 300 for a 300-high sheet, over 250 ms.
        await _promptView.TranslateTo(0, _promptView.Height, 250, Easing.CubicOut);
    }

    /// <summary>
    /// Builds a new white sheet with rounded corners on every call and stores it in _promptView, so
    /// a view model must already be bound. The close glyph has no Row set and lands in row 0, the
    /// title is in row 1, and the scrollable message and continue button are in row 2.
    /// </summary>
    public Xamarin.Forms.View GetPromptView() => new Frame
    {
        HasShadow = false,
        Padding = 0,
        CornerRadius = 20,
        IsClippedToBounds = false,
        BackgroundColor = Color.White,
        Content = new Grid
        {
            RowDefinitions = Rows.Define(Auto, Auto, Auto),
            RowSpacing = 12,
            Children =
            {
                new ScrollView
                {
                    Orientation = ScrollOrientation.Vertical,
                    Content = new StackLayout
                    {
                        Children =
                        {
                            new Label
                            {
                                Text = ViewModel.Configuration.Message,
                                TextColor = Styles.Instance.AppColours.TextColour,
                                FontSize = 16
                            }
                                .Margins(bottom: 64),
                            new Button
                            {
                                Text = ViewModel.Configuration.ContinueButtonText,
                                Command = ViewModel.ContinueCommand
                            }
                                .Font("Bold", 18)
                                .SetStyle(SelrefenButtonStyle.Secondary)
                                .Margins(bottom: 16)
                        }
                    }
                }
                    .Margin(16, 4)
                    .Row(2),
                new Label
                {
                    Text = ViewModel.Configuration.Title,
                    TextColor = Styles.Instance.AppColours.TextColour
                }
                    .Margin(16, 0)
                    .Font("Bold", 22)
                    .Top()
                    .Start()
                    .Row(1),
                new Label
                {
                    // Close button xmark
                    Text = "\uf00d",
                    FontFamily = "fa6-regular",
                    FontSize = 24,
                    TextColor = Styles.Instance.AppColours.GreyWeb,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    BackgroundColor = Color.Transparent
                }
                    .Margins(left: 0, top: 16, right: 16, bottom: 0)
                    .Size(40)
                    .Top()
                    .End()
                    .WithNativeTouchEffect(ViewModel.DismissCommand)
            }
        }
    }
        .Paddings(bottom: 20)
        .Bottom()
        .Assign(out _promptView);

    /// <summary>
    /// Completes the dialog notifier, just as the Dismiss delegate set in OnBindingContextChanged
    /// does.
    /// </summary>
    private async Task Continue()
    {
        DialogNotifier.Complete();
    }
}
