/*
 * Builds a dashboard card for one health program summary, with an optional headline, a thumbnail,
 * a title and subtitle, an optional call-to-action button and an optional progress view, laid out
 * in a grid. SetData deserializes the element's SummaryItem JSON and sets a
 * HealthProgramSummaryItemViewModel as the binding context. The headline, button and progress view
 * rebind their own BindingContext to a nested object and hide when it is null. Tapping the card
 * sends the stored element to the parent view model's ActionSummaryCardTappedCommand.
 * HealthSummaryProgressView draws the percentage text and the progress bar.
 */
using System;
using System.Reactive.Linq;
using System.Text.Json;
using CustomerApi.Shared.Dashboard;
using DynamicData;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Helpers.Converters;
using BraraRen.Mobile.Core.Screens.Dashboard;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Sentry;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using static BraraRen.Mobile.Core.Extensions.ButtonStyleExtensions;
namespace BraraRen.Mobile.Core.Screens.HealthProgram.Home.Views;

public class HealthProgramSummaryItemCard : DashboardActionCardView
{
    public enum GridRow { Above, Content, Below }
    public enum GridColumn { Thumbnail, Content }
    
    public Label HeadlineLabel;
    public Label TitleLabel; 
    public Label SubtitleLabel; 
    public Image Thumbnail; 
    public Button CtaButton;
    private HealthProgramSummaryElement _summaryItem;
    public IStyles Styles { get; set; }

    /// <summary>
    /// Only this constructor attaches the native touch effect, and it uses the shared Styles
    /// instance.
    /// </summary>
    public HealthProgramSummaryItemCard() : this(BraraRen.Mobile.Core.Style.Styles.Instance)
    {
        this.WithNativeTouchEffect(TappedCommand);
    }

    public HealthProgramSummaryItemCard(IStyles styles) : base(16)
    {
        Styles = styles;
        // The thumbnail column sizes to its image and the content column takes the remaining
        // width. The headline sits in the Above row, the image and text in the Content row, and
        // the button and progress view share the Below row.
        Content.ColumnDefinitions = Columns.Define(
            (GridColumn.Thumbnail, GridLength.Auto),
            (GridColumn.Content, GridLength.Star));

        Content.RowDefinitions = Rows.Define(
            (GridRow.Above, GridLength.Auto),
            (GridRow.Content, GridLength.Auto),
            (GridRow.Below, GridLength.Auto));

        Content.RowSpacing = 0;
        Content.ColumnSpacing = 16;

        // Inside the headline and button, Title and Styling resolve against the nested Headline or
        // CTA object rather than the view model, because their BindingContext is rebound. The "."
        // visibility bindings therefore test that nested object for null. The text stack fills the
        // content column and reads Title and Subtitle directly from the view model.
        Content.Children.AddRange(new View[]
        {

            new Image {Aspect = Aspect.AspectFit}
                .Size(55)
                .Top()
                .Margins(0,0,0, 8)
                .Row(GridRow.Content)
                .Column(GridColumn.Thumbnail)
                .Bind(Image.SourceProperty, nameof(HealthProgramSummaryItemViewModel.Thumbnail))
                .Assign(out Thumbnail),
            new Label { TranslationY = -8}
                .Font(family: "Bold", size: 11)
                .Top()
                .Margins(0,0,0, 4)
                .Row(GridRow.Above)
                .Column(GridColumn.Thumbnail, GridColumn.Content)
                .Bind(BindingContextProperty, nameof(HealthProgramSummaryItemViewModel.Headline))
                .Bind(IsVisibleProperty, ".", convert: (object x) => x != null)
                .Bind(Label.TextColorProperty, "Styling",
                    converter: HealthProgramStylingToColourConverter.Instance)
                .Bind(Label.TextProperty, nameof(HealthProgramSummaryItemViewModel.Title))
                .Assign(out HeadlineLabel),
            new StackLayout
            {
                Spacing = 2,
                Children =
                {
                    new Label()
                        .Font(family: "Bold", size: 16)
                        .Bind(Label.TextProperty, nameof(HealthProgramSummaryItemViewModel.Title))
                        .Assign(out TitleLabel),
                    new Label {TextColor = Styles.AppColours.GreyBlue}
                        .Font(family: "Regular", size: 13)
                        .Bind(Label.TextProperty, nameof(HealthProgramSummaryItemViewModel.Subtitle))
                        .Assign(out SubtitleLabel)
                }
            }
            .FillHorizontal()
            .Margins(0,0,0, 8)
            .Row(GridRow.Content)
            .Column(GridColumn.Content),
            new Button {InputTransparent = true}
                .SetStyle(SelrefenButtonStyle.Primary)
                .Font(family: "Semibold", size: 14)
                .Height(Device.RuntimePlatform == Device.Android ? 40: 32)
                .FillHorizontal()
                .Row(GridRow.Below)
                .Column(GridColumn.Content)
                .Bind(BindingContextProperty, nameof(HealthProgramSummaryItemViewModel.CTA))
                .Bind(IsVisibleProperty, ".", convert: (object x) => x != null)
                .Bind(Button.TextProperty, nameof(HealthProgramSummaryItemViewModel.Title))
                .Assign(out CtaButton),
            new HealthSummaryProgressView(Styles)
                .Margins(0, 4, 0, 0)
                .Row(GridRow.Below)
                .Column(GridColumn.Thumbnail, GridColumn.Content)
                .Bind(BindingContextProperty, nameof(HealthProgramSummaryItemViewModel.Progress))
                .Bind(IsVisibleProperty, ".", convert: (object x) => x != null)
        });
    }

    public override void SetData(DashboardElement summary)
    {
        // Elements of any other type are ignored, and the card keeps its previous data.
        if (summary is not HealthProgramSummaryElement healthProgramSummary)
        {
            return;
        }
        
        // Malformed or missing JSON, or JSON that deserializes to null, throws before or inside
        // the view model constructor. The exception is reported to Sentry and the whole card is
        // hidden. _summaryItem is stored first, so a tap still forwards the element.
        try
        {
            _summaryItem = healthProgramSummary;
            BindingContext =
                new HealthProgramSummaryItemViewModel(
                    JsonSerializer.Deserialize<HealthProgramSummaryItem>(healthProgramSummary.SummaryItem, DTO.HealthProgram.HealthProgramApiJsonOptions.ProjectDefaults));

            // This runs after the binding context is set, so the headline's null-check visibility
            // binding has already been evaluated for the new item. A card whose element has an
            // InstanceId never shows its headline.
            if (healthProgramSummary.InstanceId != null)
            {
                HeadlineLabel.IsVisible = false;
            }
        }
        catch (Exception e)
        {
            SentrySdk.CaptureException(e);
            IsVisible = false;
        }
        
    }

    /// <summary>
    /// Without stored data, every read returns a new GUID, so the identifier is not stable until
    /// SetData succeeds.
    /// </summary>
    public override string? CurrentElementIdentifier => _summaryItem?.ElementIdentifier ?? Guid.NewGuid().ToString();

    protected override void Tapped()
    {
        // The card does nothing when no parent view model can be found.
        if (GetParentViewModel() is not { } vm)
        {
            return;
        }

        // The element is wrapped in a single-value observable so the ReactiveUI command runs
        // through InvokeCommand. InvokeCommand respects the command's ability to execute. The
        // element is null if SetData was never called with a health program summary.
        Observable.Return((DashboardElement) _summaryItem).InvokeCommand(vm.ActionSummaryCardTappedCommand);
    }
}

/// <summary>
/// Expects a HealthProgramProgressSummary as its binding context. The percentage label takes the
/// top-left cell, an empty right-aligned label takes the top-right cell, and the bar spans both
/// columns below them.
/// </summary>
public class HealthSummaryProgressView : Grid
{
    public HealthSummaryProgressView(IStyles styles, bool withProgress = true)
    {
        ColumnDefinitions = Columns.Define(
            GridLength.Star, GridLength.Star);

        RowDefinitions = Rows.Define(
            GridLength.Auto, GridLength.Auto);

        RowSpacing = 2;

        // withProgress only sets the starting visibility. The card replaces it with a binding on
        // whether Progress is null.
        IsVisible = withProgress;
        
        // The fixed "100% completed" text is overwritten once the Progress binding produces a
        // value. The bar's colour comes from the ProgressStyling foreground hex when one is set,
        // and otherwise falls back to the accent colour.
        Children.AddRange(new View[]
        {
            new Label { Text = "100% completed" }
                .Font(family: "Regular", size: 9)
                .TextColor(styles.AppColours.Accent)
                .Row(0)
                .Column(0)
                .Bind(Label.TextProperty, nameof(HealthProgramProgressSummary.Progress), convert: (object x) => GetProgressTextDisplay(x)),
            
            new Label()
                .Font(family: "Regular", size: 9)
                .TextEnd()
                .TextColor(styles.AppColours.Accent)
                .Row(0)
                .Column(1), new ProgressBar()
                .Row(1)
                .Column(0, 2)
                .Bind(ProgressBar.ProgressProperty, nameof(HealthProgramProgressSummary.Progress))
                .Bind(ProgressBar.ProgressColorProperty, nameof(HealthProgramProgressSummary.ProgressStyling),
                    convert: (object x) => x is Styling hps && hps.ForegroundColor != null ? Color.FromHex(hps.ForegroundColor) : styles.AppColours.Accent)
            
        });
    }

    /// <summary>
    /// P0 multiplies by 100 and rounds to a whole percent in the current culture, so 0.426 becomes
    /// "43% completed". A null or non-double value gives an empty label.
    /// </summary>
    private string GetProgressTextDisplay(object it)
    {
        if (it is double progress)
        {
            return $"{progress:P0} completed";
        }
        return string.Empty;
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
    }
}
