/*
 * Shows the detail of one MySL link and lets the user unlink it. InitializeAsync reads the summary
 * item from the navigation parameters before the base initialization. GetFromCache returns null,
 * so data comes from Fetch, which asks the service for that link's detail. Each non-null Data
 * value is copied into Consents for the page's list. Deactivate asks for confirmation and calls
 * the service under a loading overlay. On success it navigates back before telling the user, and
 * on failure it reports the error and stays on the page.
 */
using AiForms.Dialogs;
using CustomerApi.Shared;
using CustomerApi.Shared.DTO.ActiveScriptList;
using BraraRen.DTO.ActiveScriptList;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Services.ActiveScriptList;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Sentry;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Nito.AsyncEx.TaskConstants;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

public class ManageActiveScriptListViewModel
    : ScreenStateViewModel<GetAslResponseDTO>
{
    /// <summary>
    /// Services are resolved on first use through these Lazy wrappers rather than at construction.
    /// </summary>
    private readonly Lazy<IActiveScriptListService> _activeScriptListServiceFactory;
    private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
    protected IActiveScriptListService ActiveScriptListService => _activeScriptListServiceFactory.Value;
    protected IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

    public override bool WaitForFetchIfNoCache => false;

    private CustomerAslSummaryItemDTO? _summaryItem;
    public CustomerAslSummaryItemDTO? SummaryItem
    {
        get => _summaryItem;
        set => this.RaiseAndSetIfChanged(ref _summaryItem, value);
    }

    private List<AslConsentDTO>? _consents;
    public List<AslConsentDTO>? Consents
    {
        get => _consents;
        set => this.RaiseAndSetIfChanged(ref _consents, value);
    }
    public ReactiveCommand<AslConsentDTO, Unit> ConsentTappedCommand { get; set; }
    public ReactiveCommand<Unit, Unit> DeactivateCommand { get; set; }

    public ManageActiveScriptListViewModel(
        Lazy<ILogger> loggerFactory,
        Lazy<INavigationService> navigationServiceFactory,
        Lazy<IActiveScriptListService> activeScriptListServiceFactory,
        Lazy<IMobileDialogService> mobileDialogServiceFactory
    ) : base(loggerFactory, navigationServiceFactory)
    {
        _activeScriptListServiceFactory = activeScriptListServiceFactory;
        _mobileDialogServiceFactory = mobileDialogServiceFactory;

        ConsentTappedCommand = CreateCommand<AslConsentDTO>(ConsentTapped);

        DeactivateCommand = CreateCommand(Deactivate);

        // SynchronizationContext.Current is captured when the constructor runs, so Consents is set
        // on that context; WhereNotNull skips null Data values.
        this.WhenAnyValue(x => x.Data)
            .WhereNotNull()
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                Consents = x.Detail.Consents;
            });
    }

    private async Task Deactivate(CancellationToken arg)
    {
        var result = await MobileDialogService
            .DisplayNativeAlertAsync(
                "Unlink MySL?",
                "Are you sure you want to unlink from MySL?",
                "Yes, unlink",
                "Not right now"
            );

        // Declining the alert ends here, without calling the service or showing the loading
        // overlay.
        if(result == false)
        {
            return;
        }

        Loading.Instance.Show("Unlinking from MySL...");

        try 
        {
            await ActiveScriptListService.DeactivateAsl(new()
            {
                AslId = SummaryItem!.ActiveScriptListId,
            });
        }
        catch(Exception ex)
        {
            // Hidden before the error alert so the overlay does not sit over it; the method then
            // returns and leaves the user on this page.
            Loading.Instance.Hide();

            SentrySdk.CaptureException(ex);

            Logger.Error(ex, "Error unlinking MySL");

            await MobileDialogService
                .DisplayNativeAlertAsync(
                    "Error unlinking MySL",
                    "An error occurred when trying to unlink your MySL. Please try again later.",
                    "OK"
                );

            return;
        }

        // Navigation back is awaited before the success alert, so the alert is shown after leaving
        // this page.
        Loading.Instance.Hide();

        await NavigationService.GoBackAsync(useModalNavigation: false, animated: true);

        await MobileDialogService
            .DisplayNativeAlertAsync("MySL",
                "You have been unlinked from MySL.",
                "OK"
            );
    }

    /// <summary>
    /// Completes at once without using the consent.
    /// </summary>
    private Task ConsentTapped(AslConsentDTO consent, CancellationToken ct)
    {
        return Task.CompletedTask;
    }

    public override async Task InitializeAsync(INavigationParameters parameters)
    {
        // Fetch and Deactivate both dereference SummaryItem, so it has to be non-null by the time
        // either of them runs.
        SummaryItem = parameters.GetValue<CustomerAslSummaryItemDTO>(nameof(CustomerAslSummaryItemDTO));

        await base.InitializeAsync(parameters);
    }

    protected override async Task<GetAslResponseDTO?> GetFromCache()
    {
        // With no cached value, every load of this screen goes through Fetch.
        return await Task.FromResult<GetAslResponseDTO?>(null);
    }

    protected override async Task<GetAslResponseDTO> Fetch(CancellationToken arg)
    {
        return await ActiveScriptListService.GetAsl(new()
        {
            AslId = SummaryItem.ActiveScriptListId
        });
    }
}
