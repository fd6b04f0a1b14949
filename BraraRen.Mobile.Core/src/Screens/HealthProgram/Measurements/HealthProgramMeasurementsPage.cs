/*
 * Shows one measurement kind at a time, chosen from a segmented strip, as a line chart, a
 * latest-value readout, a change indicator and a history list, with a "Log measurement" button
 * pinned below the scrolling content. The constructor builds the whole layout, keeping the views
 * it must update later in fields through Assign(out …), and then wires three ReactiveUI
 * subscriptions. One fills the segment strip from ViewModel.Data. Another redraws the card and the
 * history whenever Data or SelectedMeasurementKind changes. The third drives the pull-to-refresh
 * spinner from FetchCommand.IsExecuting. UpdateChartData rebuilds the chart's series and both axes
 * from scratch on each redraw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Essentials;
using Xamarin.Forms;
using BraraRen.DTO;
using BraraRen.DTO.HealthProgram.Measurement;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Reload;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Measurements;

[ReloadParameter("InstanceId", "NQaAUClf4Bo")]
public class HealthProgramMeasurementsPage : SelrefenDetailPage<HealthProgramMeasurementsViewModel>, IScreenStateView<List<MeasurementsViewModel>>
{
    /// <summary>
    /// Fields below are assigned inside the constructor's object initialisers via Assign(out …) and
    /// updated only by the kind-change subscription and UpdateChartData.
    /// </summary>
    Label NoDataView;
    
    Label MetricNameLabel, MetricHelpLabel;
    RefreshView RefreshView;
    BindableStackLayout CollectionView;
    
    /// <summary>
    /// These labels sit inside ChangeIndicatorView, so hiding that view hides the whole trend block
    /// at once.
    /// </summary>
    Label LatestValueLabel, LatestValueDateLabel, TrendKindLabel, TrendValueLabel, TrendSinceDateLabel;
    View ChangeIndicatorView;
    LiveChartsCore.SkiaSharpView.Xamarin.Forms.CartesianChart LineChartView;

    /// <summary>
    /// Set once in the constructor; it takes this page as the IScreenStateView, which supplies
    /// MainContent, ErrorContent and LoadingContent at the end of the class.
    /// </summary>
    ScreenStateManager<List<MeasurementsViewModel>> ScreenStateManager { get; }

    public override Color InnerBackgroundColour => Color.White;
    protected override bool ExpectedPresentationIsTabbedHint => true;

    public HealthProgramMeasurementsPage (HealthProgramMeasurementsViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        BackgroundColor = Styles.AppColours.BackgroundColour;
        
        // Created after the base constructor has set ViewModel, and registered with the view
        // model's disposables so its subscriptions end with the view model.
        ScreenStateManager = new ScreenStateManager<List<MeasurementsViewModel>>(this, ViewModel, ViewModel.Disposables);

        HeaderFontSize = 22;
        SetHeaderStyle(SelrefenDetailPageHeaderStyle.CompactWithRightContentAndBusyIndicator, "My Measurements");
        // Tapping the header reruns the fetch; ReactiveCommand.Execute returns a cold observable,
        // so the Subscribe call is what actually starts it.
        TopHeaderContent.WithNativeTouchEffect(() => ViewModel.FetchCommand.Execute().Subscribe());
        
        Content = new Grid
        {
            BackgroundColor = Styles.AppColours.BackgroundColour,
            
            RowDefinitions = Rows.Define(
                Star,
                Auto
            ),

            RowSpacing = 0,

            Children =
            {
                // Button
                new ContentView
                {
                    // Row 1 is Auto-sized, so this white bar with the button stays fixed below the
                    // Star row holding the scrolling content.
                    BackgroundColor = Color.White,
                    Content = new StackLayout
                    {
                        Spacing = 0,
                        Children =
                        {
                            new BoxView
                            {
                                // A one-unit-high grey line at 30% alpha separates the button bar
                                // from the content above it.
                                BackgroundColor = Styles.AppColours.GreyWeb.MultiplyAlpha(0.3)
                            }.Height(1),
                            
                            new Button
                            {
                                Text = "Log measurement",
                                Command = ViewModel.LogMeasurementCommand,
                            }.SetStyle(SelrefenButtonStyle.Primary).Margins(20, 10, 20, 10)
                        }
                    },
                }.Row(1),

                // Content
                new RefreshView
                {
                    Command = new Command(() => ViewModel.FetchCommand.Execute().Subscribe()),
                    
                    Content = new ScrollView
                    {
                        Content = new StackLayout
                        {
                            Padding = new Thickness(0, 10),

                            Children =
                            {
                                new Frame
                                {
                                    // The Frame's grey background showing through its 1-unit
                                    // padding acts as a thin border around the horizontal segment
                                    // strip.
                                    CornerRadius = 8,
                                    Padding = 1,
                                    BackgroundColor = Styles.AppColours.GreyWeb.MultiplyAlpha(0.2),
                                    
                                    Content = new BindableStackLayout
                                    {
                                        Padding = 4,

                                        Orientation = StackOrientation.Horizontal,

                                        ItemsTemplate = new DataTemplate(() => new SegmentView().Do(v =>
                                        {
                                            // Each segment's tap runs
                                            // MeasurementKindSelectedCommand on the view model,
                                            // passing the segment's own BindingContext, which is
                                            // one MeasurementsViewModel from Data.
                                            v.BindTapGesture(nameof(ViewModel.MeasurementKindSelectedCommand), ViewModel, nameof(v.BindingContext), v);
                                        })),
                                    }
                                    .Assign(out var sl)
                                }.CenterHorizontal().CenterVertical(),
                                
                                new GridCardView(20)
                                {
                                    Content =
                                    {
                                        RowDefinitions = Rows.Define(
                                            Auto,
                                            Auto,
                                            Star
                                        ),
                                        
                                        Padding = new Thickness(0),
                                        
                                        Children =
                                        {
                                            new Label
                                            {
                                                // Spans all three card rows at 200 high, overlapping
                                                // the chart; the two are swapped by fading their
                                                // opacity rather than by toggling IsVisible.
                                                Text = "No data to display\r\nStart by logging your measurements",
                                            }.Font(size: 12).Center().Height(200).TextCenter().Row(0, 3).Assign(out NoDataView),
                                            
                                            new LiveChartsCore.SkiaSharpView.Xamarin.Forms.CartesianChart()
                                                .Height(200).FillHorizontal().Top().Row(1, 2).Margins(0, 50, 0, 0).Assign(out LineChartView),
                                            
                                            // Metric name and info buttons
                                            new Label
                                            {
                                                Text = "My weight",
                                            }.Font("Semibold", 13).Margins(12, 12, 12, 0).Row(0).Assign(out MetricNameLabel),
                                            
                                            new Label
                                            {
                                                Text = "info-circle",
                                                TranslationY = 4,
                                                Opacity = 0,
                                            }.WithNativeTouchEffect(ViewModel.MeasurementHelpCommand).Font("fa6-regular", 13).Paddings(12, 12, 12, 0).Right().Row(0).Assign(out MetricHelpLabel),
                                            
                                            // Latest value and its date
                                            new StackLayout
                                            {
                                                Spacing = 0,
                                                Children =
                                                {
                                                    new Label
                                                    {
                                                        // The "-" placeholders stay until the first kind is
                                                        // rendered, and they return when the selected kind
                                                        // has no measurements.
                                                        Text = "-",
                                                    }.Font("Bold", 22).Assign(out LatestValueLabel),
                                                    
                                                    new Label
                                                    {
                                                        Text = "-",
                                                        TextColor = AppColors.GreyWeb,
                                                        TranslationY = -4,
                                                    }.Font("Regular", 12).Assign(out LatestValueDateLabel),
                                                }
                                            }.Margins(12, 0, 12, 0).Row(1).Left(),
                                            
                                            // Change indicator
                                            new Grid
                                            {
                                                RowDefinitions = Rows.Define(
                                                    Auto,
                                                    Auto
                                                ),
                                                ColumnDefinitions = Columns.Define(
                                                    Auto,
                                                    Star
                                                ),
                                                
                                                RowSpacing = 0,
                                                
                                                Children =
                                                {
                                                    new Label().Font("fa6-solid", 16).CenterVertical().Right().TextRight().Column(0).Assign(out TrendKindLabel),
                                                    
                                                    new Label().Font("Semibold", 16).CenterVertical().Left().TextLeft().Column(1).Assign(out TrendValueLabel),
                                                    
                                                    new Label
                                                    {
                                                        Text = "-",
                                                        TextColor = AppColors.GreyWeb,
                                                    }.Font("Regular", 12).Right().TextRight().Row(1).Column(0, 2).Assign(out TrendSinceDateLabel),
                                                }
                                            }.Margins(12, 0, 12, 0).Assign(out ChangeIndicatorView).Row(1).Right(),
                                        }
                                    }
                                }.Margin(20),
                                
                                new Label
                                {
                                    Text = "History",
                                }.Font("Bold", 14).Margin(20, 0),
                                
                                new BindableStackLayout
                                {
                                    Spacing = 2,
                                    
                                    ItemsTemplate = new DataTemplate(() => new MeasurementCell().WithNativeTouchEffect(ViewModel.MeasurementTappedCommand))
                                }.Assign(out CollectionView).Top()
                            }
                        }
                    }
                }.Assign(out RefreshView)
            }
        };

        // SynchronizationContext.Current is captured while the constructor runs, so ItemsSource is
        // assigned on that (UI) context.
        this
            .WhenAnyValue(x => x.ViewModel.Data).WhereNotNull()
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                // The strip gets one SegmentView per entry in Data, regardless of which kind is
                // selected.
                sl.ItemsSource = x;
            });
        
        // Used to detect whether reselecting the same measurement kind, so that chart animation can be suppressed
        string? lastMeasurementKind = null;
        
        // Combining Data with the selected kind means a fresh Data list also re-runs the update
        // for the unchanged kind. The per-value delay is zero for a newly chosen kind and 0.33 s
        // for a repeat. The comparison reads lastMeasurementKind before the subscriber below
        // overwrites it.
        this
            .WhenAnyValue(x => x.ViewModel.Data, x => x.ViewModel.SelectedMeasurementKind, (_, kind) => kind).WhereNotNull()
            .ThrottleToUI(x => x != lastMeasurementKind ? TimeSpan.Zero : TimeSpan.FromSeconds(0.33))
            .Subscribe(x =>
            {
                // Read before the assignment on the next line; reversing the two would make every
                // emission look like a reselection.
                var sameMeasurementKind = x == lastMeasurementKind;
                lastMeasurementKind = x;
                
                // First requires Data to contain an entry for the selected kind and throws if none
                // matches.
                var data = ViewModel.Data.First(y => y.MeasurementKind == x);
                
                // Calculate change indicator
                var latest = data.Measurements.OrderByDescending(m => m.ForDate).FirstOrDefault();
                // Earliest and Latest come from the same list ordered both ways, so with a single
                // measurement they are the same item.
                var earliestAndLatest = new EarliestAndLatestMeasurementDTO
                {
                    MeasurementKind = data.MeasurementKind,
                    Latest = data.Measurements.OrderByDescending(v => v.ForDate).FirstOrDefault(),
                    Earliest = data.Measurements.OrderBy(w => w.ForDate).FirstOrDefault(),
                };
                
                // A lone measurement would otherwise be compared with itself; clearing Earliest
                // lets GetTrend produce nothing, and the indicator is then hidden further down.
                if (earliestAndLatest.Latest == earliestAndLatest.Earliest)
                {
                    earliestAndLatest.Earliest = null;
                }
                
                // The result may be null, as the null-conditional access and the pattern match
                // below account for.
                var trend = earliestAndLatest.GetTrend();
                
                // Formats the value with its unit, for example "82.5 kg" if UnitForMeasurement
                // returns "kg", or "-" when the kind has no measurements.
                LatestValueLabel.Text = latest is {} ? $"{latest.Value} {latest.UnitForMeasurement()}" : "-";
                // "d MMM" with a null provider uses the current culture; removing dots strips the
                // period some cultures add to abbreviated month names.
                LatestValueDateLabel.Text = latest?.ForDate.ToString("d MMM", null).Replace(".", "") ?? "-";
                
                // When trend is null this leaves the icon text empty, even though the indicator is
                // hidden in that case.
                TrendKindLabel.Text = trend?.Direction switch
                {
                    TrendDirection.Up => "square-arrow-up",
                    TrendDirection.Down => "square-arrow-down",
                    _ => ""
                };
                
                // The positional deconstruction matches only a non-null trend, which is split into
                // its five parts for the labels below.
                if (trend is var (direction, sentiment, value, date, valueText))
                {
                    ChangeIndicatorView.IsVisible = true;
                    
                    TrendKindLabel.Text = direction switch
                    {
                        TrendDirection.Up => "square-arrow-up",
                        TrendDirection.Down => "square-arrow-down",
                        _ => ""
                    };
                    
                    TrendValueLabel.Text = valueText;

                    // Only the arrow icon is coloured by sentiment; the value text keeps its
                    // default colour.
                    TrendKindLabel.TextColor = sentiment switch
                    {
                        TrendSentiment.Positive => Styles.AppColours.SELREFENRewardsGreen,
                        TrendSentiment.Negative => Styles.AppColours.SELREFENRed,
                        _ => Styles.AppColours.GreyWeb
                    };

                    // Uses the same day-month format and dot removal as the latest-value date.
                    TrendSinceDateLabel.Text = $"since {date.ToString("d MMM", null).Replace(".", "")}";
                }
                else
                {
                    ChangeIndicatorView.IsVisible = false;
                }
                
                // Reselecting or refreshing the same kind redraws the chart instantly; switching
                // to another kind animates over 0.2 s.
                if (sameMeasurementKind)
                {
                    LineChartView.AnimationsSpeed = TimeSpan.Zero;
                }
                else
                {
                    LineChartView.AnimationsSpeed = TimeSpan.FromSeconds(0.2);
                }
                
                // The title comes from the data, replacing the "My weight" text the label was
                // built with.
                MetricNameLabel.Text = $"My {data.Title}";
                
                // The history list shows the measurements in the order the view model holds them;
                // only the chart is re-sorted by date.
                CollectionView.ItemsSource = data.Measurements;
                
                UpdateChartData(data);
                
                // With measurements, the chart fades in and the no-data label fades out; with
                // none, the roles reverse.
                var nextViewToDisplay = data.Measurements.Any() ? (View)LineChartView : NoDataView;
                var lastViewToDisplay = data.Measurements.Any() ? (View)NoDataView : LineChartView;

                // ContinueWith starts the fade-in only after the fade-out task completes, so the
                // two overlapping views never show at full opacity together.
                lastViewToDisplay.FadeTo(0, easing: Easing.SinOut).ContinueWith(_ => nextViewToDisplay.FadeTo(1, easing: Easing.SinOut));
                // The help icon starts at opacity 0 and becomes visible only for kinds that are
                // keys in MeasurementKindHasHelp.
                MetricHelpLabel.FadeTo(ViewModel.MeasurementKindHasHelp.ContainsKey(data.MeasurementKind) ? 1 : 0);
            });
                        
        // The first two IsExecuting values are dropped, so they never toggle the spinner. After
        // that, true is applied immediately and false after 0.33 s.
        this.WhenAnyObservable(x => x.ViewModel.FetchCommand.IsExecuting).Skip(2).ThrottleToUI(x => x ? TimeSpan.Zero : TimeSpan.FromSeconds(0.33)).Subscribe(x =>
        {
            RefreshView.IsRefreshing = x;
        });
    }

    /// <summary>
    /// Replaces the chart's series, x-axis and y-axis on every call, so no state from a previously
    /// shown kind carries over.
    /// </summary>
    void UpdateChartData(MeasurementsViewModel data)
    {
        // An empty kind gets an empty series array. Returning here also keeps the
        // FirstOrDefault().ForDate lookups below from running on an empty list.
        if (!data.Measurements.Any())
        {
            LineChartView.Series = new ObservableCollection<LiveChartsCore.ISeries>().ToArray();
            return;
        }
        
        // Points are sorted by date and placed at midnight of each ForDate, giving a
        // straight-segment line with small filled markers in the rewards green.
        var series = new LiveChartsCore.SkiaSharpView.LineSeries<LiveChartsCore.Defaults.DateTimePoint>
        {
            LineSmoothness = 0,
            Fill = null,
            Stroke = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(Styles.AppColours.SELREFENRewardsGreen.ToSKColor()),
            GeometrySize = 2,
            GeometryStroke = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(Styles.AppColours.SELREFENRewardsGreen.ToSKColor()) { StrokeThickness = 3 },
            GeometryFill = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(Styles.AppColours.SELREFENRewardsGreen.ToSKColor()),
            Values = new ObservableCollection<LiveChartsCore.Defaults.DateTimePoint>(data.Measurements.OrderBy(x => x.ForDate).Select((y, i) => new LiveChartsCore.Defaults.DateTimePoint(y.ForDate.ToDateTimeUnspecified().Date, (double)y.Value))),
        };

        // Safe to dereference because the empty case returned above.
        var firstDate = data.Measurements.OrderBy(x => x.ForDate).FirstOrDefault().ForDate;
        var lastDate = data.Measurements.OrderByDescending(x => x.ForDate).FirstOrDefault().ForDate;
        
        // The x-axis always spans at least three months. A single entry on 1 Jan gives lastDate 1
        // Apr, so the axis runs from 29 Dec (MinLimit, three days earlier) to 4 Apr (MaxLimit,
        // three days later).
        if (lastDate < firstDate.PlusMonths(3))
        {
            lastDate = firstDate.PlusMonths(3);
        }
        
        // The axis unit is one day, labels use the same dot-stripped day-month format, and ticks
        // are at least seven days apart.
        LineChartView.XAxes = new []
        {
            new LiveChartsCore.SkiaSharpView.DateTimeAxis(TimeSpan.FromDays(1),
                // Format x as date (days)
                date => date.ToString("d MMM").Replace(".", "")) {
                TextSize = 10,
                LabelsPaint = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(Styles.AppColours.GreyWeb.ToSKColor()),
                Padding = new LiveChartsCore.Drawing.Padding(8,0,8,20),
                LabelsAlignment = LiveChartsCore.Drawing.Align.End,
                MinLimit = series.Values.FirstOrDefault()?.DateTime.AddDays(-3).Ticks,
                MinStep = TimeSpan.FromDays(7).Ticks,
                ForceStepToMin = false,
                MaxLimit = (lastDate.ToDateTimeUnspecified() + TimeSpan.FromDays(3)).Date.Ticks,
            }
        };

        // Both extremes are taken from one descending sort: the first element is the largest and
        // the last is the smallest.
        var largestValue = data.Measurements.Select(x => (double)x.Value).OrderByDescending(x => x).FirstOrDefault();
        var smallestValue = data.Measurements.Select(x => (double)x.Value).OrderByDescending(x => x).LastOrDefault();
        // The lower bound leaves headroom below the data. For values 70 and 80, min(73.6, 66.5)
        // gives 66.5 and MaxLimit is 80.8. For 79 and 80, min(73.6, 75.05) gives 73.6.
        var limit = Math.Min(largestValue * 0.92, smallestValue * 0.95);
        // A spread of 20 or less, such as 70 to 80, forces ticks every 2.5 units; wider spreads
        // let the chart pick larger steps.
        var forceStepToMin = largestValue - smallestValue <= 20;
        
        LineChartView.YAxes = new []
        {
            new LiveChartsCore.SkiaSharpView.Axis
            {
                // The Labeler rounds each tick to a whole number with N0 and appends the kind's
                // unit.
                MinStep = 2.5,
                ForceStepToMin = forceStepToMin,
                TextSize = 10,
                LabelsPaint = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(Styles.AppColours.GreyWeb.ToSKColor()),
                MaxLimit = largestValue * 1.01,
                MinLimit = limit,
                Labeler = v => string.Format("{0:N0} {1}", v, data.MeasurementKind.UnitForMeasurementKind()),
            }
        };

        // The single series is wrapped and converted to an array, replacing whatever series the
        // chart held before.
        LineChartView.Series = new ObservableCollection<LiveChartsCore.ISeries>(new[] { series }).ToArray();
        LineChartView.Title = null;
    }

    /// <summary>
    /// Each of these three properties builds a new view on every access rather than reusing one
    /// instance.
    /// </summary>
    public View MainContent => new BoxView();
    
    public View ErrorContent => new BoxView();
    
    public ActivityIndicator LoadingContent => new ActivityIndicator();
}
