/*
 * Shows a centred modal that explains how to measure waist circumference, with a title, numbered
 * steps, a note about estimating from clothing size and an illustration. The constructor builds a
 * dimmed full-screen container. Setting a HowToMeasureWaistDialogViewModel as binding context
 * fills that container with a white card and wires the view model's Dismiss to close the dialog.
 * The card is kept in _promptView so the presentation and dismissal animations can slide it in and
 * out. Until a matching binding context is set there is no card, and both animations do nothing
 * beyond the base call.
 */
using System.Threading.Tasks;
using AiForms.Dialogs.Abstractions;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Weight.Dialogs.WaistMeasurement;

public class HowToMeasureWaistDialogView : DialogView
{
    /// <summary>
    /// Dimmed backdrop whose Content is replaced by the prompt card once a view model is bound.
    /// </summary>
    private readonly Xamarin.Forms.ContentView _dialogContainer;
    /// <summary>
    /// The card built by GetPromptView; stays null until a matching binding context arrives.
    /// </summary>
    private View? _promptView;

    private HowToMeasureWaistDialogViewModel? ViewModel
    {
        get { return BindingContext as HowToMeasureWaistDialogViewModel; }
    }

    public HowToMeasureWaistDialogView()
    {
        HorizontalLayoutAlignment = LayoutAlignment.Center;
        VerticalLayoutAlignment = LayoutAlignment.Center;

        // The top padding is 20 on Android and 60 on every other platform.
        Content = new Xamarin.Forms.ContentView
            {
                BackgroundColor = Color.Black.MultiplyAlpha(0.25)
            }
            .Paddings(0, Device.RuntimePlatform == Device.Android ? 20 : 60, 0, 0)
            .FillExpand()
            .Assign(out _dialogContainer);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Any other binding context, including null, leaves the backdrop empty and the dialog
        // cannot be closed through the view model.
        if (ViewModel is not null)
        {
            _dialogContainer.Content = GetPromptView();
            IsCanceledOnTouchOutside = true;
            // Gives the view model a way to close the dialog without referencing the view.
            ViewModel.Dismiss = async () => { DialogNotifier.Complete(); };
        }
    }

    public override async void RunPresentationAnimation()
    {
        base.RunPresentationAnimation();

        if (_promptView == null) return;

        // Starts the card two of its own heights below its resting place, then after 100 ms slides
        // it back to 0 over 333 ms. A card 400 high starts at 800.
        _promptView.TranslationY = _promptView.Height * 2;
        await Task.Delay(100);
        await _promptView.TranslateTo(0, 0, 333, Easing.CubicOut);
    }

    public override async void RunDismissalAnimation()
    {
        base.RunDismissalAnimation();

        if (_promptView == null) return;

        // Slides the card down by one of its heights over 250 ms.
        await _promptView.TranslateTo(0, _promptView.Height, 250, Easing.CubicOut);
    }

    /// <summary>
    /// Builds the card and stores it in _promptView through Assign, so this must run before the
    /// animations have anything to move. It reads ViewModel.ContinueCommand, so it expects a bound
    /// view model.
    /// </summary>
    public View GetPromptView()
    {
        var frame = new Frame()
        {
            HasShadow = false,
            Padding = 0,
            CornerRadius = 5,
            IsClippedToBounds = false,
            BackgroundColor = Color.White
        };

        // Two auto-height rows: the title in row 0 and the scrollable body in row 1.
        var grid = new Grid()
        {
            RowDefinitions = Rows.Define(
                Xamarin.Forms.GridLength.Auto,
                Xamarin.Forms.GridLength.Auto),
            RowSpacing = 12
        };

        grid.Children.Add(new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = new StackLayout
                {
                    Children =
                    {
                        new Label
                            {
                                Text = """
                                    1. Find the top of your hip bone and the bottom of your ribs.
                                    2. Breathe out normally.
                                    3. Place the tape measure midway between these points and wrap it around your waist.
                                    4. Check your measurement.
                                    """,
                                TextColor = Styles.Instance.AppColours.TextColour,
                                FontSize = 16,
                                LineHeight = 1.1
                            }
                            .Margins(bottom: 18),

                        new Label
                            {
                                Text =
                                    "If you don’t have a tape measure, you can still estimate your waist size using the size of clothing as a guide.",
                                TextColor = Styles.Instance.AppColours.TextColour,
                                FontSize = 16
                            }
                            .Margins(bottom: 18),

                        new CachedImage
                        {
                            Source = Images.Named("program-weight-measure-waist"),
                            Aspect = Aspect.AspectFit
                        }
                    }
                }
            }
            .Margins(left: 16, right: 16)
            .Row(1));

        grid.Children.Add(new Label
                {
                    Text = "How to measure your waist",
                    TextColor = Styles.Instance.AppColours.TextColour
                }
                .Font("Semibold", 22)
                .Margins(16, 12)
                .Top().Start()
                .Row(0));

        // This label sets no Row, so it shares row 0 with the title and sits in its top-right
        // corner as a 40 by 40 touch target that runs ContinueCommand.
        grid.Children.Add(new Label
            {
                Text = "\uF00D",
                FontFamily = "fa6-regular",
                TextColor = Styles.Instance.AppColours.GreyWeb,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent
            }
            .WithNativeTouchEffect(ViewModel.ContinueCommand)
            .Size(40, 40)
            .End()
            .Top());

        frame.Content = grid;

        return frame
            .Margins(16, 0)
            .Paddings(bottom: 20)
            .CenterVertical()
            .Assign(out _promptView);
    }
}
