// Stand-in for LiveChartsCore.SkiaSharpView.XamarinForms (not served; LiveChartsCore and its
// SkiaSharpView are served and used as they are): CartesianChart, the Xamarin.Forms view of a
// LiveCharts cartesian chart. It holds what the app sets (Series, XAxes, YAxes, Title,
// AnimationsSpeed) as bindable properties for a renderer to draw; there is no canvas here.
using System;
using System.Collections.Generic;
using LiveChartsCore;
using LiveChartsCore.Kernel.Sketches;
using Xamarin.Forms;

namespace LiveChartsCore.SkiaSharpView.Xamarin.Forms
{
    public class CartesianChart : View
    {
        public static readonly BindableProperty SeriesProperty = BindableProperty.Create(
            nameof(Series), typeof(IEnumerable<ISeries>), typeof(CartesianChart), Array.Empty<ISeries>());

        public static readonly BindableProperty XAxesProperty = BindableProperty.Create(
            nameof(XAxes), typeof(IEnumerable<ICartesianAxis>), typeof(CartesianChart), Array.Empty<ICartesianAxis>());

        public static readonly BindableProperty YAxesProperty = BindableProperty.Create(
            nameof(YAxes), typeof(IEnumerable<ICartesianAxis>), typeof(CartesianChart), Array.Empty<ICartesianAxis>());

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(LiveChartsCore.VisualElements.VisualElement), typeof(CartesianChart));

        public static readonly BindableProperty AnimationsSpeedProperty = BindableProperty.Create(
            nameof(AnimationsSpeed), typeof(TimeSpan), typeof(CartesianChart), LiveCharts.DefaultSettings.AnimationsSpeed);

        public IEnumerable<ISeries> Series
        {
            get => (IEnumerable<ISeries>)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        public IEnumerable<ICartesianAxis> XAxes
        {
            get => (IEnumerable<ICartesianAxis>)GetValue(XAxesProperty);
            set => SetValue(XAxesProperty, value);
        }

        public IEnumerable<ICartesianAxis> YAxes
        {
            get => (IEnumerable<ICartesianAxis>)GetValue(YAxesProperty);
            set => SetValue(YAxesProperty, value);
        }

        public LiveChartsCore.VisualElements.VisualElement Title
        {
            get => (LiveChartsCore.VisualElements.VisualElement)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>How long a change of the data takes to animate; zero for none.</summary>
        public TimeSpan AnimationsSpeed
        {
            get => (TimeSpan)GetValue(AnimationsSpeedProperty);
            set => SetValue(AnimationsSpeedProperty, value);
        }
    }
}
