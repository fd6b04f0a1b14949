using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Playground.Controls.Input
{
    /// <summary>
    /// A message in a rounded box: setting Colour tints the text, the border and (faintly) the
    /// background; the box shows Label unless its Content is replaced.
    /// </summary>
    public class HighlightView : Frame
    {
        private Color _colour;

        public HighlightView()
        {
            HasShadow = false;
            CornerRadius = 6;
            Padding = new Thickness(10, 6);
            Content = Label = new Label { FontSize = 14 };
        }

        public Label Label { get; }

        public string Text
        {
            get => Label.Text;
            set => Label.Text = value;
        }

        public double FontSize
        {
            get => Label.FontSize;
            set => Label.FontSize = value;
        }

        public string FontFamily
        {
            get => Label.FontFamily;
            set => Label.FontFamily = value;
        }

        public Color Colour
        {
            get => _colour;
            set
            {
                _colour = value;
                Label.TextColor = value;
                BorderColor = value;
                BackgroundColor = value.MultiplyAlpha(0.1);
            }
        }
    }
}
