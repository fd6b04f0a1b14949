using System;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Controls
{
    /// <summary>
    /// The app's text entry: an Entry with a padded, rounded border whose colour the platform
    /// renderer takes from FocusedBorderColor or UnfocusedBorderColor as focus changes (Styles sets
    /// the defaults).
    /// </summary>
    public class StandardEntry : Entry
    {
        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(StandardEntry), default(Thickness));

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(StandardEntry), Color.Default);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(int), typeof(StandardEntry), 0);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(StandardEntry), 0);

        public static readonly BindableProperty FocusedBorderColorProperty =
            BindableProperty.Create(nameof(FocusedBorderColor), typeof(Color), typeof(StandardEntry), Color.Default);

        public static readonly BindableProperty UnfocusedBorderColorProperty =
            BindableProperty.Create(nameof(UnfocusedBorderColor), typeof(Color), typeof(StandardEntry), Color.Default);

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public int BorderThickness
        {
            get => (int)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Color FocusedBorderColor
        {
            get => (Color)GetValue(FocusedBorderColorProperty);
            set => SetValue(FocusedBorderColorProperty, value);
        }

        public Color UnfocusedBorderColor
        {
            get => (Color)GetValue(UnfocusedBorderColorProperty);
            set => SetValue(UnfocusedBorderColorProperty, value);
        }

        /// <summary>
        /// Whether iOS shows its "Done" bar above the keyboard.
        /// </summary>
        public bool IsiOSDoneButtonVisible { get; set; } = true;

        /// <summary>
        /// Raised by the platform when backspace is pressed, also in an empty entry (where no text
        /// change is raised).
        /// </summary>
        public event EventHandler OnBackspace;
    }
}
