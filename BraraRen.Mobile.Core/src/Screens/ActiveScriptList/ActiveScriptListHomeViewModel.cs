/*
 * Shows the user's active script list summaries and routes each tap to a manage dialog, an
 * activation-code prompt or an activation page, depending on the item's status. Items live in a
 * SourceCache keyed by StableIdentifier, which is bound to SummaryItems for the view. Whenever
 * Data changes and differs from what is shown, the change is merged into that cache on the
 * constructing thread's synchronization context. Unlinking and cancelling call the service, then
 * run FetchCommand so the list reloads. A "StableIdentifier" navigation parameter replays a tap on
 * that item after the first fetch completes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using AiForms.Dialogs;
using CustomerApi.Shared.DTO.ActiveScriptList;
using DynamicData;
using DynamicData.Binding;
using Humanizer;
using BraraRen.DTO.ActiveScriptList;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.ActiveScriptList.Dialogs;
using BraraRen.Mobile.Core.Screens.ActiveScriptList.Dialogs.Base;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog.ActionSheet;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Screens.Scripts.Dialogs.Base;
using BraraRen.Mobile.Core.Services.ActiveScriptList;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using Prism.Navigation;
using ReactiveUI;
using Sentry;
using Serilog;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList
{
    public class ActiveScriptListHomeViewModel : ScreenStateViewModel<List<CustomerAslSummaryItemDTO>>, IRefreshOnSubsequentAppearances, IEarlyModalPopListener
    {
        private readonly Lazy<IActiveScriptListService> _activeScriptListServiceFactory;
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
        private readonly Lazy<IScriptListService> _scriptListServiceFactory;

        private readonly ReadOnlyObservableCollection<CustomerAslSummaryItemDTO> _summaryItems;
        /// <summary>
        /// Keyed by StableIdentifier, so two items with the same identifier occupy one slot, and a
        /// later AddOrUpdate replaces the earlier item.
        /// </summary>
        private readonly SourceCache<CustomerAslSummaryItemDTO, string> _sourceCache = new SourceCache<CustomerAslSummaryItemDTO, string>(x => x.StableIdentifier);
        protected IActiveScriptListService ActiveScriptListService => _activeScriptListServiceFactory.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;
        public IScriptListService ScriptListService => _scriptListServiceFactory.Value;

        public ReadOnlyObservableCollection<CustomerAslSummaryItemDTO> SummaryItems => _summaryItems;
        public ReactiveCommand<CustomerAslSummaryItemDTO, Unit> SummaryItemTappedCommand { get; }
        public ReactiveCommand<Unit, Unit> LearnMoreTappedCommand { get; }
        public ReactiveCommand<Unit, Unit> HowToConnectTappedCommand { get; }

        public ActiveScriptListHomeViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, Lazy<IActiveScriptListService> activeScriptListServiceFactory, Lazy<IMobileDialogService> mobileDialogServiceFactory, Lazy<IScriptListService> scriptListServiceFactory) : base(loggerFactory, navigationServiceFactory)
        {
            _activeScriptListServiceFactory = activeScriptListServiceFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            _scriptListServiceFactory = scriptListServiceFactory;

            SummaryItemTappedCommand = this.CreateCommand<CustomerAslSummaryItemDTO>(SummaryItemTapped);

            LearnMoreTappedCommand = CreateCommand(_ => LearnMore());

            HowToConnectTappedCommand = CreateCommand(_ => NavigationService.NavigateAsync("HowToConnectMySLDialogPage", null, true));


            // The empty Subscribe is what drives the pipeline; without it _summaryItems would
            // never receive changes. DisposeMany disposes items as they leave the cache, and
            // DisposeWith ends the subscription together with the view model's Disposables.
            _sourceCache.Connect()
                .Bind(out _summaryItems)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);

            // A null Data becomes an empty list, so MergeResults then removes every shown item.
            // The Where filter compares the ToJson forms of the incoming list and of SummaryItems
            // and skips the merge when they are equal. ObserveOn uses the context captured at
            // construction, so _sourceCache is edited there.
            this.WhenAnyValue(x => x.Data)
                .Select(x => x ?? new List<CustomerAslSummaryItemDTO>())
                .Where(x => x?.ToJson() != SummaryItems?.ToJson())
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(MergeResults).DisposeWith(Disposables);
        }

        private async Task LearnMore()
        {
            await MobileDialogService.DisplayCustom<QuickFactsSheetDialogView>(new AboutMySLDialogViewModel());
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only a present, non-blank identifier schedules an automatic launch, and nothing runs
            // until FetchCommand produces a result.
            if (parameters.TryGetValue("StableIdentifier", out string launchTo) && !string.IsNullOrWhiteSpace(launchTo))
            {
                // Take(1) reacts to the first fetch result only. The 0.1 second throttle delays
                // that single value before it is marshalled to the main thread, where TryLaunchTo
                // reads Data.
                FetchCommand
                    .Take(1)
                    .Throttle(TimeSpan.FromSeconds(0.1))
                    .ObserveOn(BasePage.MainThread)
                    .Subscribe(_ => TryLaunchTo(launchTo));
            }
        }

        /// <summary>
        /// Because this is async void, exceptions would otherwise escape to the caller's context.
        /// Here they go to Sentry instead, including the exception ToList throws when Data is null.
        /// </summary>
        private async void TryLaunchTo(string launchTo)
        {
            try
            {
                // An identifier that matches no item does nothing and shows no message.
                var candidate = Data.ToList().FirstOrDefault(x => x.StableIdentifier == launchTo);
                if (candidate != null)
                {
                    await SummaryItemTapped(candidate, CancellationToken.None);
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        protected override async Task<List<CustomerAslSummaryItemDTO>> GetFromCache()
        {
            // Returns null when the service has no cached summary, because of the ?. before Items.
            return (await ActiveScriptListService.GetCachedAslsSummary())?.Items;
        }

        protected override async Task<List<CustomerAslSummaryItemDTO>> Fetch(CancellationToken arg)
        {
            // Has no null guard, unlike GetFromCache, so a null response throws here.
            return (await ActiveScriptListService.FetchAslsSummary(new GetAslsSummaryRequestDTO(), arg))
                .Items;
        }

        /// <summary>
        /// Routes on the exact status string. For example, "code_provided" opens the
        /// activation-details page, while null or any unrecognised status opens the activation
        /// options page. Both pages receive the item under the "CustomerAslSummaryItemDTO" key.
        /// </summary>
        private async Task SummaryItemTapped(CustomerAslSummaryItemDTO item, CancellationToken arg2)
        {
            // The @ in the template makes Serilog log the item's properties, not just its
            // ToString.
            Logger.Information("Summary item tapped: {@Item}", item);

            if (item.Status == "activated")
            {
                await HandleManageAsl(item);
            }
            else if (item.Status == "code_requested")
            {
                await HandleCodeRequested(item);
            }
            else if (item.Status == "code_provided")
            {
                await NavigationService.NavigateAsync("ActiveScriptListActivationNavigationPage/ActiveScriptListEnterActivationDetailsModalPage", new NavigationParameters
                {
                    { "CustomerAslSummaryItemDTO", item }
                }, true);
            }
            else
            {
                await NavigationService.NavigateAsync("ActiveScriptListActivationNavigationPage/ActiveScriptListActivationOptionsPage", new NavigationParameters
                {
                    { "CustomerAslSummaryItemDTO", item }
                }, true);
            }
        }

        private async Task HandleManageAsl(CustomerAslSummaryItemDTO item)
        {
            // Both callbacks capture this item, so the dialog acts on the entry that was tapped,
            // even if the list refreshes in the meantime.
            var vm = new ManageScriptListDialogViewModel
            {
                NavigateToScriptListCommand = () => NavigationService.NavigateAsync("ManageMyScriptListPage", new NavigationParameters
                {
                    { "CustomerSummaryItem", item }
                }),
                UnlinkCommand = () => UnlinkMyAsl(item),
            };

            await MobileDialogService.DisplayCustom<ManageScriptListDialogView>(vm);
        }

        private async Task UnlinkMyAsl(CustomerAslSummaryItemDTO item)
        {
            // The loading overlay is hidden on each path: in the catch before the alert, or after
            // the call succeeds. It is never left showing.
            Loading.Instance.Show("Unlinking MySL...");

            try
            {
                await ActiveScriptListService.DeactivateAsl(new DeactivateAslRequestDTO()
                {
                    AslId = item.ActiveScriptListId
                });
            }
            catch (Exception ex)
            {
                Loading.Instance.Hide();
                SentrySdk.CaptureException(ex);
                Logger.Error(ex, "Error unlinking MySL");

                await MobileDialogService.DisplayNativeAlertAsync("Error unlinking MySL", "An error occurred while unlinking your My Script List. Please try again later.", "OK");

                // Returning here skips the refresh and the confirmation sheet, so the list keeps
                // its current state after a failure.
                return;
            }

            Loading.Instance.Hide();

            // Execute returns a cold observable, so Subscribe is needed to run the fetch. It is
            // not awaited, and the sheet appears while the reload is still running.
            FetchCommand.Execute().Subscribe();

            await MobileDialogService.DisplaySheetActionSheet("Your My Script List has been unlinked from the app.", "Scripts from your My Script List will no longer appear in the app", new[]
            {
                new ActionSheetAction()
                {
                    Text = "OK",
                    Style = SelrefenButtonStyle.Primary,
                }
            });
        }

        private async Task HandleCodeRequested(CustomerAslSummaryItemDTO item)
        {
            // Choose returns the chosen display string, which the switch matches against these
            // constants. Any other result, such as the continue button, matches no case and does
            // nothing.
            const string yesResponse = "I have an activation code";
            const string noResponse = "Cancel activation code request";

            var responses = new[]
            {
                yesResponse,
                noResponse
            };

            // The store name comes from the linked store whose StoreId equals
            // ActivationRequestStoreId. If there is no such store, a fixed name is shown instead.
            var action = await MobileDialogService.Choose("Request Sent", responses, d => d, subtitle: $"Your request has been submitted to *{item.LinkedStores.FirstOrDefault(x => x.StoreId == item.ActivationRequestStoreId)?.StoreName ?? "MelveNor"}*.\n\nIf this is your first time setting up My Script List with your pharmacy, look out for a text message from them. They'll request your consent to proceed. Once you consent, they'll work on getting your activation code ready.\n\nExpect a push notification once your My Script List activation code is ready.\n\nHaven't heard back in 72 hours? It might be time to touch base with your pharmacy directly.", continueText: "OK");

            switch (action)
            {
                case yesResponse:
                    await LaunchActivationFlow(item);
                    break;
                case noResponse:

                    Loading.Instance.Show("Cancelling request for activation code...");

                    try
                    {
                        // The request is identified by the item's customer and the store the
                        // activation was requested from, not by a list id.
                        await ActiveScriptListService.CancelAslActivationRequest(new CancelAslActivationRequestRequestDTO
                        {
                            ForCustomerId = item.ForCustomerId,
                            FromStoreId = item.ActivationRequestStoreId
                        });
                    }
                    catch (Exception ex)
                    {
                        Loading.Instance.Hide();

                        SentrySdk.CaptureException(ex);
                        Logger.Error(ex, "Error cancelling activation code request");

                        await MobileDialogService.DisplayNativeAlertAsync("Error cancelling activation code request", "An error occurred while cancelling your request for an activation code. Please try again later.", "OK");

                        return;
                    }

                    Loading.Instance.Hide();

                    // As after unlinking, this refresh is fire-and-forget and runs alongside the
                    // confirmation sheet.
                    FetchCommand.Execute().Subscribe();

                    await MobileDialogService.DisplaySheetActionSheet("Request cancelled", $"Your My Script List code request for *{item.ForCustomer.GivenName} {item.ForCustomer.Surname}* has been cancelled.", new[]
                    {
                        new ActionSheetAction()
                        {
                            Text = "OK",
                            Style = SelrefenButtonStyle.Primary,
                        }
                    });
                    break;
            }
        }

        private async Task LaunchActivationFlow(CustomerAslSummaryItemDTO maybeAslSummaryItem)
        {
            // Uses the same route and parameter key as the "code_provided" branch of
            // SummaryItemTapped.
            await NavigationService.NavigateAsync("ActiveScriptListActivationNavigationPage/ActiveScriptListEnterActivationDetailsModalPage", new NavigationParameters
            {
                { "CustomerAslSummaryItemDTO", maybeAslSummaryItem }
            }, true);
        }

        /// <summary>
        /// Compares the shown SummaryItems with the new list by StableIdentifier and replays the
        /// difference as add, remove and update callbacks. Running them all inside one Edit makes
        /// the bound collection receive a single batch of changes. Updates store the new item, so
        /// its changed fields replace the old ones.
        /// </summary>
        private void MergeResults(List<CustomerAslSummaryItemDTO> products)
        {
            var diff = SummaryItems.Diff(products, c => c.StableIdentifier, c => c.StableIdentifier);
            _sourceCache.Edit(x =>
            {
                diff.Apply(SummaryItems, (ms, p) => x.AddOrUpdate(p), (ms, m) => x.Remove(m), (ms, old, nu) => x.AddOrUpdate(nu));
            });
        }

        /// <summary>
        /// Refetches when a modal pops back to this screen, so status changes made in the
        /// activation pages show up here.
        /// </summary>
        public void OnPoppingTo(INavigationParameters a)
        {
            FetchCommand.Execute().Subscribe();
        }
    }
}
