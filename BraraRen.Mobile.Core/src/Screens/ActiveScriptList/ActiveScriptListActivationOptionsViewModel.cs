/*
 * Drives the screen where a customer chooses how to get a script list activated: ask a linked
 * primary store for a code, cancel a pending request, or enter a code. InitializeAsync takes the
 * summary item from the navigation parameters, or falls back to the cached summary.
 * ConfigureOptions then builds the option objects and AllOptions. OptionSelected keeps the
 * IsSelected flags in step and mirrors the tapped option into SelectedOption. Continue branches on
 * that option's runtime type. The request and cancel paths each confirm with the user, show a
 * loading overlay and call the service; on failure they report to Sentry and the log, and on
 * success they go back modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using AiForms.Dialogs;
using CustomerApi.Shared.DTO.ActiveScriptList;
using BraraRen.DTO.ActiveScriptList;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog.ActionSheet;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.ActiveScriptList;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using Prism.Navigation;
using ReactiveUI;
using Sentry;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList
{
    public class ActiveScriptListActivationOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazy, so the service is created only when ActiveScriptListService is first read, not
        /// when the view model is built.
        /// </summary>
        private readonly Lazy<IActiveScriptListService> _activeScriptListServiceFactory;
        protected IActiveScriptListService ActiveScriptListService => _activeScriptListServiceFactory.Value;
        
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
        protected IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

        private CustomerAslSummaryItemDTO _summaryItem;
        public CustomerAslSummaryItemDTO SummaryItem
        {
            get => _summaryItem;
            set => RaiseAndSetIfChanged(ref _summaryItem, value);
        }
        
        private AslActivationOption _selectedOption;
        public AslActivationOption SelectedOption
        {
            get => _selectedOption;
            set => RaiseAndSetIfChanged(ref _selectedOption, value);
        }
        
        /// <summary>
        /// Filled by ConfigureOptions and walked by OptionSelected to clear other selections, so it
        /// must be set before any option is selected.
        /// </summary>
        public List<AslActivationOption> AllOptions { get; set; }
        public List<RequestFromStoreOption> StoreOptions { get; set; }
        /// <summary>
        /// Null unless the item's status is "code_requested".
        /// </summary>
        public CancelRequestOption CancelRequestOption { get; set; }
        public EnterCodeOption EnterCodeOption { get; set; }
        
        public ReactiveCommand<Unit, Unit> ContinueCommand { get; set; }

        public ActiveScriptListActivationOptionsViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, Lazy<IActiveScriptListService> activeScriptListServiceFactory, Lazy<IMobileDialogService> mobileDialogServiceFactory) : base(loggerFactory, navigationServiceFactory)
        {
            _activeScriptListServiceFactory = activeScriptListServiceFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            
            ContinueCommand = CreateCommand(Continue);
            HowToConnectTappedCommand = CreateCommand(_ => NavigationService.NavigateAsync("HowToConnectMySLDialogPage", useModalNavigation: true));
        }
        
        public ReactiveCommand<Unit, Unit> HowToConnectTappedCommand { get; }

        private async Task Continue(CancellationToken ct)
        {
            // Continuing with nothing selected only shows a toast and leaves the screen as it is.
            if (SelectedOption == null)
            {
                TryShowToast("Please select an option to proceed");
                return;
            }
            
            // Branches on the option's runtime type; an AslActivationOption of any other subtype
            // falls through with no action.
            switch (SelectedOption)
            {
                case EnterCodeOption eco:
                    // Passes the summary item under the same key that InitializeAsync reads, and
                    // navigates without a modal.
                    await NavigationService.NavigateAsync("ActiveScriptListEnterActivationDetailsPage", new NavigationParameters { { "CustomerAslSummaryItemDTO", SummaryItem} }, useModalNavigation: false, animated: true);
                    break;
                
                case CancelRequestOption cro:
                    await DoCancel(cro);
                    break;
                
                case RequestFromStoreOption rfs:
                    await DoRequest(rfs);
                    break;
            }
        }
        
        private async Task DoRequest(RequestFromStoreOption rfs)
        {
            var confirm = await MobileDialogService.DisplaySheetActionSheet("Confirm request", $"Please confirm your My Script List activation code request for:\n\n*{SummaryItem.ForCustomer.GivenName} {SummaryItem.ForCustomer.Surname}* at *{rfs.Store.StoreName}*",  new ActionSheetAction
            {
                Text = "Confirm",
                Style = SelrefenButtonStyle.Primary
            });

            // A null result from the sheet counts as declined; only a returned action goes on to
            // the request.
            if (confirm == null)
            {
                return;
            }
            
            Loading.Instance.Show("Sending request for activation code...");

            try
            {
                await ActiveScriptListService.RequestAslActivation(new RequestAslActivationRequestDTO
                {
                    ForCustomerId = SummaryItem.ForCustomerId,
                    FromStoreId = rfs.Store.StoreId
                });
            }
            catch (Exception e)
            {
                // The overlay is hidden inside the catch, before the error alert, because the
                // return below skips the Hide on the success path.
                Loading.Instance.Hide();
                SentrySdk.CaptureException(e);
               
                Logger.Error(e, "Error requesting activation code");
               
                await MobileDialogService.DisplayNativeAlertAsync("Error requesting activation code", "An error occurred while requesting an activation code. Please try again later.", "OK");
                
                return;
            }

            Loading.Instance.Hide();

            await MobileDialogService.DisplaySheetActionSheet("Request sent", $"Your request has been submitted to *{rfs.Store.StoreName}*.\n\nIf this is your first time setting up My Script List with your pharmacy, look out for a text message as they'll need your consent to proceed.\n\nExpect a notification once your My Script List activation code is ready.\n\nHaven't heard back in 72 hours? It might be time to touch base with your pharmacy directly.",  new ActionSheetAction
            {
                Text = "OK",
                Style = SelrefenButtonStyle.Primary
            });
            
            // Runs only after the awaited "Request sent" sheet completes, so the user sees the
            // confirmation before the modal closes.
            await NavigationService.GoBackAsync(useModalNavigation: true);
        }
        
        private async Task DoCancel(CancelRequestOption cro)
        {
            var confirm = await MobileDialogService.DisplayNativeAlertAsync("Cancel activation code request", $"Cancel your request for an activation code from {cro.Store.StoreNameWithoutTWCM()}?", "Yes, cancel it", "Not right now");

            if (!confirm)
            {
                return;
            }
            
            Loading.Instance.Show("Cancelling request for activation code...");

            try
            {
                await ActiveScriptListService.CancelAslActivationRequest(new CancelAslActivationRequestRequestDTO
                {
                    ForCustomerId = SummaryItem.ForCustomerId,
                    FromStoreId = cro.Store.StoreId
                });
            }
            catch (Exception e)
            {
                Loading.Instance.Hide();
                SentrySdk.CaptureException(e);
               
                Logger.Error(e, "Error cancelling activation code request");
               
                await MobileDialogService.DisplayNativeAlertAsync("Error cancelling activation code request", "An error occurred while cancelling your request for an activation code. Please try again later.", "OK");
                
                return;
            }

            Loading.Instance.Hide();
            
            // Unlike DoRequest, this goes back first and shows the cancellation alert afterwards.
            await NavigationService.GoBackAsync(useModalNavigation: true);
            
            await MobileDialogService.DisplayNativeAlertAsync("Activation code request cancelled", $"Your request for an activation code from {cro.Store.StoreNameWithoutTWCM()} has been cancelled.", "OK");
        }
        
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            var summaryItem = parameters.GetValue<CustomerAslSummaryItemDTO>("CustomerAslSummaryItemDTO");

            // With no item passed in, this takes the first cached item with status "none". If the
            // cache returns null or nothing matches, summaryItem stays null and ConfigureOptions
            // builds only the enter-code option, with nothing preselected.
            if (summaryItem == null)
            {
                summaryItem = (await ActiveScriptListService.GetCachedAslsSummary())?.Items.FirstOrDefault(x => x.Status == "none");
            }

            // Runs before SummaryItem is assigned, so the options are built from the local item
            // and not from the property.
            ConfigureOptions(summaryItem);
            SummaryItem = summaryItem;
        }
        
        private void ConfigureOptions(CustomerAslSummaryItemDTO item)
        {
            // The status strings are compared exactly; only "code_requested" counts as a pending
            // request.
            var pendingRequest = item?.Status == "code_requested";
            
            // Assigned both to the property and to a local. It is created even for a null item,
            // with CodeProvided false and Name null, and it is always the last entry in
            // AllOptions.
            var autoSelected = EnterCodeOption = new EnterCodeOption
            {
                CodeProvided = item?.Status == "code_provided",
                Name = item?.ForCustomer?.GivenName
            };
            
            // Built only when a request is pending, so item is non-null here. Store stays null
            // when no linked store matches ActivationRequestStoreId.
            var cancelRequestOption = CancelRequestOption = !pendingRequest ? null : new CancelRequestOption
            {
                Store = item.LinkedStores.FirstOrDefault(x => x.StoreId == item.ActivationRequestStoreId)
            };

            // Only primary linked stores become options, and IsChange marks them as changes when a
            // request is already pending. A null item short-circuits the whole chain to an empty
            // list.
            var storeOptions = StoreOptions = item?.LinkedStores
                .Where(x => x.Primary)
                .Select(x => new RequestFromStoreOption
                {
                    Store = x,
                    IsChange = pendingRequest
                })
                .ToList() ?? new List<RequestFromStoreOption>();

            var allOptions = new List<AslActivationOption>();

            // A pending request with a matching store gives [cancel, enter code]. A pending
            // request with no matching store, or no pending request, gives [primary stores...,
            // enter code].
            if (pendingRequest && cancelRequestOption?.Store != null)
            {
                allOptions.Add(cancelRequestOption);
            }
            else
            {   
                allOptions.AddRange(storeOptions);
            }
            
            allOptions.Add(autoSelected);

            AllOptions = allOptions;

            // Preselects the first entry only when a primary store exists. For example, status
            // "code_requested", one primary store and a matching request store give AllOptions
            // [cancel, enter code], so cancel is selected, not the store.
            if (storeOptions.Any())
            {
                OptionSelected(allOptions.First());
            }
        }
        
        /// <summary>
        /// Works as a toggle. Tapping the selected option clears it; tapping another option flags
        /// only that one across AllOptions. SelectedOption then follows the tapped option's flag.
        /// </summary>
        public void OptionSelected(AslActivationOption option)
        {
            if (option.IsSelected)
            {
                option.IsSelected = false;
            }
            else
            {
                foreach (var o in AllOptions)
                {
                    o.IsSelected = o == option;
                }
            }

            if (option.IsSelected)
            {
                SelectedOption = option;
            }
            else
            {
                SelectedOption = null;
            }
        }
    }
}
