/*
 * A rounded, shadowless frame with an accent border and one centred label, used as a button.
 * Configure later replaces the label text, its colour and the background.
 */
using System.Drawing;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

public class AslHomeCellButton : Frame
{
    public Label? Label;
    protected System.Drawing.Color Accent => Styles.Instance.AppColours.Accent;

    public AslHomeCellButton()
    {
        HasShadow = false;
        CornerRadius = 5;
        BorderColor = Accent;
        Padding = new Thickness(24, 7);
        
        Content = new Label
        {
            Text = "Link to MySL",
            TextColor = Accent,
            FontFamily = "Semibold",
            FontSize = 14
        }
        .Center()
        .Assign(out Label);
    }

    public void Configure(string text, Color fg, Color bg)
    {
        // Label is always set by the constructor's Assign, so the null-forgiving access holds; the
        // border keeps its accent colour.
        Label!.Text = text;
        Label.TextColor = fg;
        BackgroundColor = bg;
    }
}
