/*
 * Loads a health program's content for one program instance, turns it into expandable content-set
 * view models, and launches tapped content items. InitializeAsync stores InstanceId and the cached
 * dashboard before the base class initialises. GetFromCache and Fetch give the base class the
 * content response, and every non-null Data rebuilds ContentSets. A tap goes through TappedCommand
 * to OnContentTapped, which launches the item according to its kind. On success it records
 * completion and starts a new fetch, whose fresh statuses flow back through Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog.InfoSheet;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.HealthProgram;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ActionPlan;

public class HealthProgramActionPlanViewModel : ScreenStateViewModel<DTO.HealthProgram.HealthProgram.GetUserProgramContentResponse>
{
    /// <summary>
    /// Services are wrapped in Lazy and resolved on first use through the properties below.
    /// </summary>
    private readonly Lazy<IHealthProgramService> _healthProgramServiceFactory;
    private readonly Lazy<IBrowser> _browserFactory;
    private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
    private readonly Func<InfoSheetDialogConfiguration, InfoSheetDialogViewModel> _infoSheetDialogViewModelFactory;
    public IHealthProgramService HealthProgramService => _healthProgramServiceFactory.Value;
    public IBrowser Browser => _browserFactory.Value;
    public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

    public HealthProgramActionPlanViewModel(
        Lazy<ILogger> loggerFactory,
        Lazy<INavigationService> navigationServiceFactory,
        Lazy<IHealthProgramService> healthProgramServiceFactory,
        Lazy<IBrowser> browserFactory,
        Lazy<IMobileDialogService> mobileDialogServiceFactory,
        Func<InfoSheetDialogConfiguration, InfoSheetDialogViewModel> infoSheetDialogViewModelFactory) : base(loggerFactory, navigationServiceFactory)
    {
        _healthProgramServiceFactory = healthProgramServiceFactory;
        _browserFactory = browserFactory;
        _mobileDialogServiceFactory = mobileDialogServiceFactory;
        _infoSheetDialogViewModelFactory = infoSheetDialogViewModelFactory;
        TappedCommand = CreateCommand<DTO.HealthProgram.HealthProgram.ProgramContentWithCustomerStatus>(OnContentTapped);
        // Each non-null Data matches the existing view models against the new content sets by
        // Identifier on both sides. The callbacks add a view model for a new set, remove one, or
        // swap a matched view model's Set in place.
        this.WhenAnyValue(x => x.Data)
            .WhereNotNull()
            .Subscribe(d =>
        {
            ContentSets.Diff(d.Definition.Content.ContentSets, x => x.Identifier, x => x.Identifier).Apply(ContentSets, (a, @set) =>
                { ContentSets.Add(new HealthProgramContentSetViewModel(@set)); },
                (a, @set) =>
                {
                    ContentSets.Remove(@set);
                },
                (a, old, nu) =>
                {
                    old.Set = nu;
                });
            // Assigning a new list raises the change the page uses to refresh its list. Sets are
            // ordered by descending DayOffset, so offsets 0, 7 and 14 show as 14, 7, 0. Sets whose
            // status is "not-yet-available" are dropped.
            ContentSets = ContentSets.OrderByDescending(x => x.Set.DayOffset).Where(x => x.Set.Status != "not-yet-available").ToList();
            foreach (var set in ContentSets)
            {
                // Expansion is recomputed on every update, so any earlier state is overwritten.
                // For example, a set with items marked "completed" and "pending" is expanded,
                // while one with only "completed" items is collapsed.
                if (set.Set.Content.Any(x => x.Status is "in-progress" or "pending"))
                {
                    set.IsExpanded = true;
                }
                else
                {
                    set.IsExpanded = false;
                }
            }
        });
    }

    public override async Task InitializeAsync(INavigationParameters parameters)
    {
        // InstanceId and Dashboard are set before the base initialisation runs. GetFromCache,
        // Fetch and LaunchContent all read them.
        InstanceId = parameters.GetValue<string>("InstanceId");
        Dashboard = await HealthProgramService.GetCachedCustomerHealthProgramDashboard(InstanceId);
        await base.InitializeAsync(parameters);
    }

    public string InstanceId { get; set; }
    
    private DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardResponse _dashboard;
    public DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardResponse Dashboard
    {
        get => _dashboard;
        set => RaiseAndSetIfChanged(ref _dashboard, value);
    }

    /// <summary>
    /// The list starts empty rather than null, so the first Data update diffs against an empty
    /// list.
    /// </summary>
    private List<HealthProgramContentSetViewModel> _contentSets = new();
    public List<HealthProgramContentSetViewModel> ContentSets
    {
        get => _contentSets;
        set => RaiseAndSetIfChanged(ref _contentSets, value);
    }

    protected override Task<DTO.HealthProgram.HealthProgram.GetUserProgramContentResponse> GetFromCache()
    {
        return HealthProgramService.GetCachedUserProgramContent(InstanceId);
    }

    /// <summary>
    /// Unlike GetFromCache, this makes a request for the same instance and passes on the base
    /// class's cancellation token.
    /// </summary>
    protected override Task<DTO.HealthProgram.HealthProgram.GetUserProgramContentResponse> Fetch(CancellationToken arg)
    {
        return HealthProgramService.FetchUserProgramContent(new DTO.HealthProgram.HealthProgram.GetUserProgramContentRequest()
        {
            ProgramInstanceId = InstanceId
        }, arg);
    }

    public ReactiveUI.ReactiveCommand<DTO.HealthProgram.HealthProgram.ProgramContentWithCustomerStatus, System.Reactive.Unit> TappedCommand { get; }
    
    public async Task OnContentTapped(DTO.HealthProgram.HealthProgram.ProgramContentWithCustomerStatus content,
        CancellationToken ct)
    {
        // Completion is recorded only when LaunchContent reports that it handled the item.
        if (await LaunchContent(content))
        {
            await HealthProgramService.RecordContentCompletion(new DTO.HealthProgram.HealthProgram.RecordContentCompletionRequest()
            {
                ProgramInstanceId = InstanceId,
                ContentIdentifier = content.Identifier,
            }, ct);
            
            // The refetch is started and not awaited. Its result re-runs the Data pipeline, so
            // statuses and expansion reflect the completion.
            FetchCommand.Execute().Subscribe();
        }
    }

    private async Task<bool> LaunchContent(DTO.HealthProgram.HealthProgram.ProgramContentWithCustomerStatus content)
    {
        switch (content.ContentKind)
        {
            // A web item without a "url" entry breaks out of the switch. None of the checks below
            // match web kinds, so it ends at the toast and returns false.
            case "web-page":
            case "web-video":
                if (content.ContentData.TryGetValue("url", out string url))
                {
                    await Browser.OpenInEmbeddedBrowserAsync(url);
                    // After the browser call returns, the method waits another half second before
                    // reporting success.
                    await Task.Delay(TimeSpan.FromSeconds(0.5));
                    return true;
                }
                break;
        }

        if (content.ContentKind == "action-measure")
        {
            // The measurement definitions come from the cached dashboard loaded in
            // InitializeAsync. They are passed with InstanceId to the modal page.
            var measurementDefinitions = Dashboard.Dashboard.MeasurementsSnapshot.MeasurementsDefinition.Measurements;
            await NavigationService.NavigateAsync("AddMeasurementsPage", new NavigationParameters()
            {
                { "InstanceId", InstanceId },
                { "MeasurementDefinitions", measurementDefinitions },
            }, useModalNavigation: true);
            
            return true;
        } else if (content.ContentKind == "action-reminders")
        {
            // The reminders dialog's continue button switches to the "ScriptListPage" tab instead
            // of pushing a new page.
            var config = new InfoSheetDialogConfiguration()
            {
                Title = "Set up your script reminders",
                Message = "To stay on track with your medication, make sure that you have set up your script reminders in the braraRen app.\r\n\r\nGo to your medication, 'Preferences' tab and set up script reminders. You'll receive a notification when your script is due for reorder.",
                ContinueButtonText = "Go to myMeds",
                ContinueButtonAction = () => NavigationService.SelectSelrefenTabAsync("ScriptListPage"),
                ContinueButtonStyle = SelrefenButtonStyle.Secondary,
            };

            var vm = _infoSheetDialogViewModelFactory(config);
            await MobileDialogService.DisplayCustom<InfoSheetDialogView>(vm);
            return true;
        } else if (content.ContentKind == "action-reorder")
        {
            // The reorder dialog uses the same button text, action and style as the reminders
            // dialog; only its title and message differ.
            var config = new InfoSheetDialogConfiguration()
            {
                Title = "Is it time to reorder your medications?",
                Message = "Continuity is key in your weight loss journey, and we're here to make it easier. If you have any concerns or questions, talk to your pharmacist.\r\n\r\nDon't forget: Set up your script reminders in the braraRen app and never miss your meds. We'll be here to remind you!",
                ContinueButtonText = "Go to myMeds",
                ContinueButtonAction = () => NavigationService.SelectSelrefenTabAsync("ScriptListPage"),
                ContinueButtonStyle = SelrefenButtonStyle.Secondary,
            };

            var vm = _infoSheetDialogViewModelFactory(config);
            await MobileDialogService.DisplayCustom<InfoSheetDialogView>(vm);
            return true;
        }
        
        // Unknown kinds show a toast and return false, so no completion is recorded and no refetch
        // starts.
        TryShowToast($"Don't know how to launch content of kind '{content.ContentKind}'");
        return false;
    }
}
