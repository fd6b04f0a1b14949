/*
 * Builds a rounded, shadowless pill holding an icon label and a text label side by side; the
 * constructor puts in default text, and Configure later sets both texts and all colours.
 */
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

public class StatusPill : Frame
{
    public StatusPill()
    {
        // Initialize controls here
        HasShadow = false;
        CornerRadius = 12;
        Padding = new Thickness(12, 4);


        Content = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Children =
            {
                new Label
                {
                    Text = "paperclip",
                    TextColor = Color.White, FontFamily = "fa6-regular", FontSize = 12
                }.CenterVertical().Assign(out IconLabel),

                new Label
                {
                    Text = "Active",
                    TextColor = Color.White, FontFamily = "Semibold", FontSize = 12
                }.CenterVertical().Assign(out TextLabel)
            }
        }.Center();
    }

    /// <summary>
    /// Public fields filled by Assign while the constructor builds the layout, so both are set
    /// before Configure can be called.
    /// </summary>
    public Label IconLabel;
    public Label TextLabel;

    public void Configure(string icon, string text, Color fg, Color bg)
    {
        IconLabel.Text = icon;
        // A null, empty or whitespace icon hides the icon label, leaving only the text in the
        // centred row.
        IconLabel.IsVisible = !string.IsNullOrWhiteSpace(icon);
        IconLabel.TextColor = fg;
        TextLabel.Text = text;
        TextLabel.TextColor = fg;
        BackgroundColor = bg;
    }
}
