/*
 * Draws a progress ring by rebuilding two shapes stacked in one grid whenever Color, Progress or
 * Stroke changes, or the view gets a size. Draw reads Width and Height, so before layout it
 * returns early, and the first size allocation draws the current values. The track is a whole
 * ellipse; the arc is a path from the top of the circle whose end point comes from the sine and
 * cosine of the progress angle.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Path = Xamarin.Forms.Shapes.Path;

namespace BraraRen.Mobile.Core.Resources.Images
{
    /// <summary>
    /// A progress ring: a faint full circle with an arc over it that runs clockwise from the top.
    /// Progress goes from 0 to 100; Stroke is the ring's thickness.
    /// </summary>
    public class CircularProgressBar : ContentView
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            nameof(Color), typeof(Color), typeof(CircularProgressBar), Color.Black, propertyChanged: Redraw);

        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
            nameof(Progress), typeof(double), typeof(CircularProgressBar), 0d, propertyChanged: Redraw);

        public static readonly BindableProperty StrokeProperty = BindableProperty.Create(
            nameof(Stroke), typeof(int), typeof(CircularProgressBar), 3, propertyChanged: Redraw);

        private readonly Ellipse _track = new();
        private readonly Path _arc = new() { StrokeLineCap = PenLineCap.Round };

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public int Stroke
        {
            get => (int)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public CircularProgressBar()
        {
            // The arc is added after the track, so it draws over it.
            Content = new Grid { Children = { _track, _arc } };
        }

        /// <summary>
        /// The one change handler shared by all three bindable properties.
        /// </summary>
        private static void Redraw(BindableObject bindable, object oldValue, object newValue) =>
            ((CircularProgressBar)bindable).Draw();

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            Draw();
        }

        private void Draw()
        {
            var size = Math.Min(Width, Height);
            if (size <= 0)
                return;

            // The radius is inset by half the stroke so the stroke stays inside the square, e.g.
            // size 40 and Stroke 4 give radius 18 and centre 20.
            double radius = (size - Stroke) / 2, centre = size / 2;

            _track.Stroke = new SolidColorBrush(Color.MultiplyAlpha(0.2));
            _track.StrokeThickness = Stroke;
            _track.WidthRequest = _track.HeightRequest = size;
            _arc.Stroke = new SolidColorBrush(Color);
            _arc.StrokeThickness = Stroke;

            // Out-of-range values are clamped, so Progress 150 draws a full ring and -5 draws
            // none.
            var fraction = Math.Clamp(Progress / 100d, 0, 1);
            if (fraction >= 1)
            {
                // At a fraction of 1 the end point would fall on the start point, so a whole
                // ellipse is drawn instead.
                _arc.Data = new EllipseGeometry(new Point(centre, centre), radius, radius);
                return;
            }

            // The arc ends at the angle the fraction gives, measured clockwise from the top.
            var angle = fraction * 2 * Math.PI;
            // Zero progress clears the arc and leaves only the track.
            _arc.Data = fraction <= 0
                ? null
                : new PathGeometry
                {
                    Figures =
                    {
                        new PathFigure
                        {
                            // At 75% the angle is 3π/2, so the end is (centre - radius, centre),
                            // the left side; because the fraction is over 0.5, the large-arc flag
                            // makes the arc run the long way round, clockwise.
                            StartPoint = new Point(centre, centre - radius),
                            Segments =
                            {
                                new ArcSegment(
                                    new Point(centre + radius * Math.Sin(angle), centre - radius * Math.Cos(angle)),
                                    new Size(radius, radius), 0, SweepDirection.Clockwise, fraction > 0.5)
                            }
                        }
                    }
                };
        }
    }
}
