/*
 * Builds the coloured header bar for one prescription subject's script group. The view's binding
 * context is expected to be a PrescriptionSubject: the title, the button's command parameter and
 * the visibility of the link and the indicator are all bound to it. The constructor stores the bar
 * height and view model before building the grid, because HeaderBar reads both while it runs. A
 * tap on the bar passes the bound subject to the view model's SectionHeaderTappedCommand.
 */
using System;
using System.Reactive;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

/// <summary>
/// Coloured bar above a script group: title, optional action button, a link or an indicator for the
/// script-list service, and a chevron.
/// </summary>
public class ScriptListHeaderView : ContentView
{
    /// <summary>
    /// The visibility converters in HeaderBar read this property each time they run, not a copy
    /// taken at build time, so assigning a new view model changes later conversions.
    /// </summary>
    public ScriptListViewModel ViewModel { get; set; }
    /// <summary>
    /// Wraps the view model's SectionHeaderTappedCommand so that a caller can execute it with a
    /// subject key.
    /// </summary>
    public ReactiveCommand<PrescriptionSubject, Unit> HeaderTappedCommand { get; set; }

    /// <summary>
    /// Fixed height for every bar built by this view; HeaderBar applies it after the grid is built.
    /// </summary>
    private readonly int _barHeight;
    /// <summary>
    /// Hex colour for the action button's icon text, converted with Color.FromHex in HeaderBar.
    /// </summary>
    private const string DefaultColor = "#0054A6";

    public ScriptListHeaderView(
        ScriptListViewModel viewModel,
        ScriptListHeaderConfiguration config,
        int barHeight
    )
    {
        // This must be assigned before Content is built below, because HeaderBar reads _barHeight
        // and ViewModel.
        _barHeight = barHeight;
        ViewModel = viewModel;
        HeaderTappedCommand = ReactiveCommand.Create<PrescriptionSubject>((key) =>
        {
            // Subscribe is what triggers the command; without it the tap is dropped.
            viewModel.SectionHeaderTappedCommand.Execute(key).Subscribe();
        });

        // parameterPath "." passes the whole binding context, the subject, to
        // SectionHeaderTappedCommand on the view model.
        Content = new StackLayout
        {
            Spacing = 0,
            Children =
                {
                    HeaderBar(Styles.Instance.AppColours.Primary, config.DefaultTitleTemplate, config.Action)
                        .BindTapGesture(nameof(ViewModel.SectionHeaderTappedCommand), commandSource: viewModel, parameterPath: ".")
                }
        };
    }
    
    /// <summary>
    /// Columns: 0 title takes the remaining width; 1 action, 2 link, 3 indicator and 4 chevron size
    /// to content.
    /// </summary>
    private Grid HeaderBar(Color color, Func<PrescriptionSubject, string> titleTemplate, ScriptListHeaderActionConfiguration action)
    {
        // The link in column 2 and the indicator in column 3 use opposite converters. Both are
        // hidden when the subject is null or HasAslFeature is false; otherwise only one shows,
        // chosen by SubjectHasAsl. For example, a subject with the feature on and SubjectHasAsl
        // false shows the link. Both send taps to HeaderAslIndicatorTappedCommand.
        Grid result = new Grid
        {
            BackgroundColor = color,
            ColumnDefinitions = Columns.Define(
                    Star,
                    Auto,
                    Auto,
                    Auto,
                    Auto
                ),
            Children =
            {
                TitleLabel(titleTemplate).Column(0),
                ActionButton(action, Color.FromHex(DefaultColor)).Column(1),
                new Frame {
                    BackgroundColor = Color.Transparent,
                    Content = new Label
                    {
                        Text = "Connect to MySL", 
                        TextColor = NewColours.MySLBlu,
                        FontSize = 12,
                        TextDecorations = TextDecorations.Underline
                    }.CenterVertical().TextCenterVertical().Margins(left: 4),
                }
                .Column(2)
                .Bind(
                    VisualElement.IsVisibleProperty,
                    ".",
                    convert: (PrescriptionSubject? x) => x.HasValue && ViewModel.HasAslFeature() ? !ViewModel.SubjectHasAsl(x.Value) : false)
                .BindTapGesture(nameof(ViewModel.HeaderAslIndicatorTappedCommand), source: ViewModel),
                
                new Frame
                {
                    BackgroundColor = NewColours.MySLBluBackground,
                    Content = new StackLayout
                    {
                        Padding = new Thickness(6, 2),
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Frame
                            {
                                // A 6x6 frame with corner radius 3 (half of 6) draws as a round
                                // dot.
                                BackgroundColor = NewColours.MySLBlueDot,
                                CornerRadius = 3,
                            }
                            .Size(6)
                            .CenterVertical(),
                            
                            new Label
                            {
                                Text = "MySL",
                                TextColor = NewColours.MySLBluTitle
                            }.Font(family: "Regular", size: 12)
                        }
                    },
                    CornerRadius = 10
                }
                 .Column(3)
                 .CenterVertical()
                 .Margins(left: 4)
                 .Bind(
                     VisualElement.IsVisibleProperty,
                     ".",
                     convert: (PrescriptionSubject? x) => x.HasValue && ViewModel.HasAslFeature() ? ViewModel.SubjectHasAsl(x.Value) : false)
                 .BindTapGesture(nameof(ViewModel.HeaderAslIndicatorTappedCommand), source: ViewModel),
                new ExpandCollapseLabel(ViewModel)
                    {
                        TextColor = Color.White,
                        Text = "chevron-up"
                    }
                    .Column(4)
                    .Font(family: "fa6-solid", size: 16)
                    .CenterVertical()
                    .TextCenterVertical()
                    .Margins(right: 16)
            }
        };
        
        // The bar height comes from the selector so every header bar has the same height.
        result.Height(_barHeight);
        // The vertical padding of 10 sits inside the fixed bar height set just above, so it takes
        // space from the content.
        result.Padding(-1, 10);
        
        // The caller adds its own tap gesture to this grid.
        return result;
    }
    
    /// <summary>
    /// The title text is titleSelector applied to the bound subject, and it is cut with an ellipsis
    /// when too long. Horizontal padding is 24, and vertical padding is 0 on Android and 4
    /// elsewhere.
    /// </summary>
    private Label TitleLabel(Func<PrescriptionSubject, string> titleSelector)
    {
        return new Label
        {
            FontSize = 16,
            TextColor = Color.White,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            FontFamily = "Semibold",
        }
        .Padding(24, Device.RuntimePlatform == "Android" ? 0 : 4)
        .FillExpand()
        .Bind(
            ".",
            convert: titleSelector);
    }
    
    /// <summary>
    /// A null configuration hides the button, and the null-conditionals leave its text and command
    /// null. Binding CommandParameter to "." means the configured command receives the bound
    /// subject.
    /// </summary>
    private Button ActionButton(ScriptListHeaderActionConfiguration actionConfiguration, Color color)
    {
        return new Button
        {
            IsVisible = actionConfiguration != null,
            FontFamily = "fa6-regular",
            Text = actionConfiguration?.Icon,
            TextColor = color,
            FontSize = 12,
            BackgroundColor = Color.White,
            Command = actionConfiguration?.Command
        }
        .Margin(24, -2)
        .Invoke(x =>
        {
            // On Android the button is fixed at 30x30 and centred; elsewhere it sizes itself with
            // padding 10.
            if (Device.RuntimePlatform == "Android") x.Size(30).Center();
            else x.Padding(10);
        })
        .Bind(Button.CommandParameterProperty, ".");
    }
}
