// Stand-in for Sharpnado.MaterialFrame and Sharpnado.Shadows (not served; one project, as the app
// uses them together): MaterialFrame, a Frame with a material Elevation; Shadows, a ContentView that
// draws Shade shadows (colour, opacity, blur, offset) under its content with a corner radius. They
// hold the values as bindable properties for a renderer to draw; the shades take the Shadows'
// binding context. The Sharpnado.Shadows namespace is imported by the app but holds nothing it uses
// (the types are in Sharpnado.Shades, as in the real package).
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Sharpnado.MaterialFrame
{
    public class MaterialFrame : Frame
    {
        public static readonly BindableProperty ElevationProperty = BindableProperty.Create(
            nameof(Elevation), typeof(int), typeof(MaterialFrame), 2);

        /// <summary>How high the frame floats above the page; 0 draws no shadow.</summary>
        public int Elevation
        {
            get => (int)GetValue(ElevationProperty);
            set => SetValue(ElevationProperty, value);
        }
    }
}

namespace Sharpnado.Shades
{
    public class Shade : BindableObject
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            nameof(Color), typeof(Color), typeof(Shade), Color.Black);

        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(
            nameof(Opacity), typeof(double), typeof(Shade), 0.24);

        public static readonly BindableProperty BlurRadiusProperty = BindableProperty.Create(
            nameof(BlurRadius), typeof(double), typeof(Shade), 12d);

        public static readonly BindableProperty OffsetProperty = BindableProperty.Create(
            nameof(Offset), typeof(Point), typeof(Shade), Point.Zero);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double Opacity
        {
            get => (double)GetValue(OpacityProperty);
            set => SetValue(OpacityProperty, value);
        }

        public double BlurRadius
        {
            get => (double)GetValue(BlurRadiusProperty);
            set => SetValue(BlurRadiusProperty, value);
        }

        public Point Offset
        {
            get => (Point)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }
    }

    public class Shadows : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            nameof(CornerRadius), typeof(int), typeof(Shadows), 0);

        public static readonly BindableProperty ShadesProperty = BindableProperty.Create(
            nameof(Shades), typeof(IEnumerable<Shade>), typeof(Shadows), Enumerable.Empty<Shade>(),
            propertyChanged: (b, _, _) => ((Shadows)b).ShareBindingContext());

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public IEnumerable<Shade> Shades
        {
            get => (IEnumerable<Shade>)GetValue(ShadesProperty);
            set => SetValue(ShadesProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ShareBindingContext();
        }

        private void ShareBindingContext()
        {
            foreach (var shade in Shades ?? Enumerable.Empty<Shade>())
                SetInheritedBindingContext(shade, BindingContext);
        }
    }
}

namespace Sharpnado.Shadows
{
    /// <summary>Keeps this imported namespace in existence; nothing in it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
