/*
 * Shows a full-screen modal dialog: a translucent black backdrop, padded 20 from the top on
 * Android and 60 elsewhere, which receives a white rounded card once a view model is bound.
 * Binding a non-null view model builds the card, enables cancel-on-touch-outside and points the
 * view model's Dismiss delegate at DialogNotifier.Complete, so every view model command closes the
 * dialog through this view. The card slides up on presentation and down on dismissal. Both
 * animations do nothing unless the binding context was set first, because the card only exists
 * after that.
 */
namespace BraraRen.Mobile.Core.Screens.ActiveScriptList.Dialogs.Base;

#nullable disable

public class ManageScriptListDialogView : DialogView
{
    /// <summary>
    /// Returns null while BindingContext is null. The cast fails if BindingContext is any other
    /// type.
    /// </summary>
    public ManageScriptListDialogViewModel ViewModel { get => (ManageScriptListDialogViewModel)BindingContext; }
    /// <summary>
    /// Filled through Assign(out) in the constructor. It is the only slot the card is placed into.
    /// </summary>
    private readonly ContentView _dialogContainer;
    /// <summary>
    /// Stays null until GetPromptView runs, so the animations check it before touching it.
    /// </summary>
    private View _promptView;

    public ManageScriptListDialogView()
    {
        this.HorizontalLayoutAlignment = LayoutAlignment.Fill;
        this.VerticalLayoutAlignment = LayoutAlignment.Fill;

        Content = new ContentView
        {
            BackgroundColor = Xamarin.Forms.Color.Black.MultiplyAlpha(0.25d)
        }.Paddings(top: Device.RuntimePlatform == "Android" ? 20 : 60).FillExpand().Assign(out _dialogContainer);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        if(ViewModel is not null)
        {
            // Each binding change builds a new card and replaces the previous one in the
            // container.
            _dialogContainer.Content = GetPromptView();
            IsCanceledOnTouchOutside = true;
            // The view model's commands await Dismiss before anything else. Setting it here is
            // what lets them close the dialog.
            ViewModel.Dismiss = async () =>
            {
                DialogNotifier.Complete();
            };
        }
    }

    public override async void RunPresentationAnimation()
    {
        base.RunPresentationAnimation();

        if(_promptView is null)
            return;

        // Starts the card two heights below its resting place: a card 300 high begins 600 down,
        // then slides back to 0.
        _promptView.TranslationY = _promptView.Height * 2;

        // Waits 100 ms before the 250 ms CubicOut slide to the resting position.
        await Task.Delay(100);

        await _promptView.TranslateTo(0, 0, 250, Easing.CubicOut);
    }

    public override async void RunDismissalAnimation()
    {
        base.RunDismissalAnimation();

        if(_promptView is null)
            return;

        // Moves down by one card height, half the distance used on presentation.
        await _promptView.TranslateTo(0, _promptView.Height, 250, Easing.CubicOut);
    }

    /// <summary>
    /// Lays out seven auto-height rows. The Row calls place the labels in rows 1 to 6, and the
    /// label with no Row call sits in row 0. The two underlined labels bind their tap gestures by
    /// command name, so the commands are resolved from the binding context. The row-0 label gets
    /// its command directly from ViewModel, which must therefore be non-null when this runs.
    /// </summary>
    public View GetPromptView()
    {
        _promptView = new Frame
        {
            BackgroundColor = Xamarin.Forms.Color.White,
            CornerRadius = 20,
            Content = new Grid
            {
                RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto),
                Children =
                {
                    new Label
                    {
                        // Rendered in the fa6-regular font as a 40-unit label in the top-end
                        // corner. Touching it runs DismissCommand.
                        Text = "\uF00D",
                        FontFamily = "fa6-regular",
                        FontSize = 24,
                        TextColor = Styles.Instance.AppColours.GreyWeb,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        BackgroundColor = Xamarin.Forms.Color.Transparent
                    }
                    .Size(40)
                    .Margins(top: 16, right: 16)
                    .Top()
                    .End()
                    .WithNativeTouchEffect(ViewModel.DismissCommand),

                    new Label
                    {
                        Text = "Manage My Script List",
                        FontFamily = "Semibold",
                        TextColor = Styles.Instance.AppColours.TextColour,
                        FontSize = 20
                    }.Font("Semibold", 24)
                    .Margin(20, 0)
                    .Row(1),

                    new Label
                    {
                        Text = "You can manage the visibility of your scripts on My Script List and control which providers have access to your My Script List.",
                        FontSize = 16,
                        LineHeight = 1.125,
                    }.Font("Regular")
                    .Margin(20, 0)
                    .Row(2),

                    new Label
                    {
                        FontSize = 18,
                        LineHeight = 1.125,
                        TextColor = Xamarin.Forms.Color.Blue,
                        Text = "View.",
                        TextDecorations = TextDecorations.Underline
                    }.BindTapGesture(nameof(ViewModel.ContinueToScriptListCommand))
                    .Font("Regular")
                    .Margin(new Thickness(
                        left: 20,
                        top: 10,
                        right: 20,
                        bottom: 25))
                    .Row(3),

                    new Label
                    {
                        Text = "Unlink My Script List",
                        FontFamily = "Semibold",
                        TextColor = Styles.Instance.AppColours.TextColour,
                        FontSize = 20
                    }.Font("Semibold", 24)
                    .Margin(20, 0)
                    .Row(4),

                    new Label
                    {
                        Text = "You can unlink your My Script List from the app, this will not affect the access any provider may have to your script list. \nTo link your My Script List again, you will need your activation code.",
                        FontSize = 16,
                        LineHeight = 1.125,
                    }.Font("Regular")
                    .Margin(20, 0)
                    .Row(5),

                    new Label
                    {
                        Text = "Unlink.",
                        FontSize = 18,
                        LineHeight = 1.125,
                        TextColor = Styles.Instance.AppColours.SELREFENRed,
                        TextDecorations = TextDecorations.Underline
                    }.BindTapGesture(nameof(ViewModel.ContinueToUnlinkCommand))
                    .Font("Regular")
                    .Margin(new Thickness(
                        left: 20,
                        top: 10,
                        right: 20,
                        bottom: 25))
                    .Row(6),
                }
            }
        };

        return _promptView;
    }

    private async Task FinishRunningOutline()
    {
        DialogNotifier.Complete();
    }
}
