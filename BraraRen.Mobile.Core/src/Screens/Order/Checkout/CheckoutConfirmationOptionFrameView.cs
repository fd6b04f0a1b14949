/*
 * Builds a white card with no shadow that shows a title and a subtitle, stacked in the middle
 * column of a grid, with a right-hand slot spanning both rows for a control such as a switch or a
 * link. Text can be set through the two bindable properties, which OnPropertyChanged copies into
 * the labels, or by writing to the public label fields directly. The fields are filled in the
 * constructor, so they are already set when any object initializer runs.
 */
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout;

public class CheckoutConfirmationOptionFrameView : Frame
{
    public static BindableProperty TitleLabelTextProperty =
        BindableProperty.Create(nameof(TitleLabelText), typeof(string), typeof(CheckoutConfirmationOptionFrameView));

    public static BindableProperty SubtitleLabelTextProperty =
        BindableProperty.Create(nameof(SubtitleLabelText), typeof(string),
            typeof(CheckoutConfirmationOptionFrameView));

    /// <summary>
    /// Filled by Assign in the constructor, so callers can set nested values in an object
    /// initializer (TitleLabel = { Text = ... }). Text set that way does not flow back into
    /// TitleLabelText.
    /// </summary>
    public Label TitleLabel;

    public Label SubtitleLabel;

    /// <summary>
    /// Right-hand slot spanning both rows; callers supply its Content.
    /// </summary>
    public ContentView RightContentView;

    public string TitleLabelText
    {
        get => (string)GetValue(TitleLabelTextProperty);
        set => SetValue(TitleLabelTextProperty, value);
    }

    public string SubtitleLabelText
    {
        get => (string)GetValue(SubtitleLabelTextProperty);
        set => SetValue(SubtitleLabelTextProperty, value);
    }

    public CheckoutConfirmationOptionFrameView()
    {
        Padding = 10;

        CornerRadius = 5;

        BackgroundColor = System.Drawing.Color.White;
        HasShadow = false;

        // Columns are Auto, Star, Auto. The labels sit in the star column so long text wraps while
        // the right slot keeps its natural width.
        Content = new Grid
                  {
                      RowSpacing = 0,
                      ColumnDefinitions = Columns.Define(Auto, Star, Auto),
                      RowDefinitions = Rows.Define(Auto, Auto),
                      Children =
                      {
                          new Label { Text = "", FontSize = 15, FontFamily = "Semibold" }
                              .Row(0).Column(1)
                              .Assign(out TitleLabel),

                          new Label { Text = "", FontSize = 14, FontFamily = "Regular" }
                              .Row(1).Column(1)
                              .Assign(out SubtitleLabel),

                          new ContentView()
                              .Row(0, 2).Column(2)
                              .Assign(out RightContentView)
                      }
                  };
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Copies the new value into the matching label only; changes to any other property are
        // left to the base implementation.
        if (propertyName == TitleLabelTextProperty.PropertyName)
        {
            TitleLabel.Text = TitleLabelText;
        }

        if (propertyName == SubtitleLabelTextProperty.PropertyName)
        {
            SubtitleLabel.Text = SubtitleLabelText;
        }
    }
}
