/*
 * Builds the action-plan screen: a scroll view holding an intro label above a list with one
 * expander per content set. The constructor connects the view model through reactive
 * subscriptions. ContentSets becomes the list's items source, FetchCommand's executing state
 * drives the busy indicator, and Dashboard supplies the program title for the intro text. Tapping
 * the header content runs the fetch again. The view model is used throughout the constructor, so
 * it must already be set by the base constructor.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Services.Reload;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ActionPlan;

/// <summary>
/// "InstanceId" is the same navigation key the view model reads in InitializeAsync.
/// </summary>
[ReloadParameter("InstanceId", "qQeATCuwUg4")]
public class HealthProgramActionPlanPage : SelrefenDetailPage<HealthProgramActionPlanViewModel>, IScreenStateView<DTO.HealthProgram.HealthProgram.GetUserProgramContentResponse>
{
    protected override bool IncludeBottomPadding => false;

    public override Color InnerBackgroundColour => Color.White;

    public Label IntroLabel;
    
    public HealthProgramActionPlanPage(HealthProgramActionPlanViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        // The page passes itself as the IScreenStateView, which supplies the MainContent,
        // ErrorContent and LoadingContent members at the bottom of the class.
        ScreenStateManager = new ScreenStateManager<DTO.HealthProgram.HealthProgram.GetUserProgramContentResponse>(this, ViewModel, ViewModel.Disposables);

        BackgroundColor = Color.White;
        HeaderFontSize = 22f;
        // The indicator starts visible, opaque and pinned to the top. The IsExecuting subscription
        // later changes only its opacity and IsRunning, so it keeps its place in the layout.
        BusyIndicator.Color = Color.White;
        BusyIndicator.TranslationY = 6;
        BusyIndicator.IsVisible = true;
        BusyIndicator.Opacity = 1;
        BusyIndicator.Top();

        SetHeaderStyle(SelrefenDetailPageHeaderStyle.CompactWithRightContentAndBusyIndicator, "Action plan");
        // Execute returns a ReactiveUI observable that does nothing until it is subscribed to, so
        // the empty Subscribe is what starts the fetch.
        TopHeaderContent.WithNativeTouchEffect(() =>
        {
            ViewModel.FetchCommand.Execute().Subscribe();
        });
        Content = new ScrollView()
        {
            Content = new StackLayout()
            {
                Spacing = 0,
                Children =
                {
                    new ContentView()
                    {
                        BackgroundColor = Color.White,
                        Content = new Label() { Text = "" }
                            .Font(size: 13)
                            .Assign(out IntroLabel),
                    }.Padding(16),
                    new BindableStackLayout
                    {
                        Spacing = 0,
                        BackgroundColor = Styles.AppColours.BackgroundColour,
                        ItemsTemplate = new DataTemplate(() =>
                        {
                            // The template creates a new expander for each item in the list's
                            // ItemsSource.
                            return new ContentSetExpander();
                        })
                    }.Assign(out var sl)
                }
            }
        };

        // ContentSets is a plain List, so only assigning a new list raises a change here. The view
        // model assigns a new list at the end of every data update. ObserveOn uses the context
        // captured in the constructor, so ItemsSource is set back on that context.
        this.WhenAnyValue(x => x.ViewModel.ContentSets)
            .WhereNotNull()
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                sl.ItemsSource = x;
            });
        
        // The selector gives TimeSpan.Zero when a fetch starts and 0.33 s when it ends. The
        // indicator therefore appears straight away and is hidden only after a short delay.
        this.WhenAnyObservable(x => x.ViewModel.FetchCommand.IsExecuting)
            .ThrottleToUI(x => x ? TimeSpan.Zero : TimeSpan.FromSeconds(0.33))
            .Subscribe(x =>
            {
                BusyIndicator.IsVisible = true;
                // Fading the opacity, instead of toggling IsVisible, keeps the header layout
                // steady between fetches.
                BusyIndicator.Opacity = x ? 1 : 0;
                BusyIndicator.IsRunning = x;
            });

        this.WhenAnyValue(x => x.ViewModel.Dashboard)
            .WhereNotNull()
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                // Only the outer Dashboard is filtered for null. The nested Dashboard and
                // ProgramMetadata are read directly.
                IntroLabel.Text =
                    $"Throughout the {x.Dashboard.ProgramMetadata.ShortTitle}, you'll receive essential articles and tasks to support your progress and track your milestones.";
            });
    }

    private ScreenStateManager<DTO.HealthProgram.HealthProgram.GetUserProgramContentResponse> ScreenStateManager { get; }

    /// <summary>
    /// Each of these three getters builds a new view every time it is read.
    /// </summary>
    public View MainContent => new BoxView();
    
    public View ErrorContent => new BoxView();
    
    public ActivityIndicator LoadingContent => new ActivityIndicator();
}
