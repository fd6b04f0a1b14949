/*
 * View model for a prescription cart line: it shows a generic medication image, formats the
 * tax-inclusive price, and links the line to the customer's prescription group. Setting Item
 * starts a background lookup of that group, and GetGroupNameForItem later waits for the result to
 * name the group after the patient. ShowScriptGroupDetailCommand runs the same lookup again and
 * navigates to the group detail page, or shows a toast when no group matches.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.DTO.Prescription;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Scene;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Items.ContentView;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using ReactiveUI;
using Sentry;
using ShoppingApi.Shared.DTO.Order;
using Xamarin.Forms;
using Xamarin.Forms.Markup;

namespace BraraRen.Mobile.Core.Screens.Order.Cart
{
    public class PrescriptionOrderItemViewModel : OrderItemViewModel, IRegisterAsSelf
    {
        private readonly IScriptListService _scriptListService;
        private readonly INavigationService _navigationService;

        public override object Image => Images.GenericMedication;

        public ReactiveCommand<Unit, Unit> ShowScriptGroupDetailCommand { get; }
        private Task _customerFetchTask;
        private AppPrescriptionGroupDTO _scriptGroup;

        public PrescriptionOrderItemViewModel(IOrderService orderService, INavigationService navigationService, IScriptListService scriptListService) : base(orderService)
        {
            _navigationService = navigationService;
            _scriptListService = scriptListService;

            ShowScriptGroupDetailCommand =
                ReactiveCommand.CreateFromTask(ShowScriptDetail).WithGlobalExceptionHandler();

            // Null items and items without a tax-inclusive price are skipped, so PriceDisplay
            // keeps its previous text for them.
            this.WhenAnyValue(x => x.Item)
                .WhereNotNull()
                .Where(x => x.PriceIncludingTax != null)
                .Subscribe(x => PriceDisplay = x.PriceIncludingTax.Value.ToDollarCurrencyString());
        }

        protected override async void OnOrderItemChanged()
        {
            base.OnOrderItemChanged();

            // Task.Run unwraps the async lookup and the continuation stores its result;
            // GetScriptGroup returns null rather than throwing, so reading t.Result here yields
            // the group or null.
            _customerFetchTask = Task.Run(GetScriptGroup).ContinueWith(t => _scriptGroup = t.Result);
        }

        public async Task<AppPrescriptionGroupDTO> GetScriptGroup()
        {
            try
            {
                var customerResponse = await _scriptListService.GetCachedCustomerPrescriptions();

                // The cache counts as empty when it is null or no patient has any active or
                // archived prescription; only then are prescriptions fetched from the service.
                if (customerResponse == null ||
                    !customerResponse.Patients.SelectMany(x => x.Prescriptions.Concat(x.ArchivedPrescriptions)).Any())
                {
                    customerResponse = await _scriptListService.FetchCustomerPrescriptions(new GetCustomerPrescriptionsRequestDTO(), default);
                }

                // Picks the first group having a chain whose current prescription id equals the
                // item's source identifier; no match gives null, and any exception on the way also
                // gives null.
                return customerResponse.Patients.SelectMany(x => x.Prescriptions.Concat(x.ArchivedPrescriptions)).FirstOrDefault(x => ((PrescriptionGroup)x).Chains.Any(y => y.Current.PrescriptionId == Item.SourceIdentifier));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private async Task ShowScriptDetail()
        {
            try
            {
                IsBusy = true;
                var scriptGroup = await GetScriptGroup();

                if (scriptGroup == null)
                {
                    ShowToast("Script details unavailable");
                    return;
                }

                // A factory resolved from the Prism container builds the group view model from the
                // found group.
                var scriptGroupVm = PrismApplicationBase.Current.Container.Resolve<Func<AppPrescriptionGroupDTO, ScriptGroupViewModel>>()(scriptGroup);
                await _navigationService.NavigateAsync(nameof(Services.Navigation.AppRoutes.SceneViewerPathing.ScriptGroupDetailPage), ("Script", scriptGroupVm));
            }
            catch (Exception ex)
            {
                // Failures are reported to Sentry as warnings and shown as a toast instead of
                // being rethrown, and finally clears IsBusy on every path, including the early
                // return.
                SentrySdk.CaptureEvent(new SentryEvent(ex) { Level = SentryLevel.Warning });
                ShowToast("Something went wrong while fetching script details");
            }
            finally
            {
                IsBusy = false;
            }
        }
        public override string GetGroupNameForItem()
        {
            // Blocks the calling thread until the background lookup and its store have finished;
            // the fetch task only exists once Item has been set.
            if (!_customerFetchTask.IsCompleted)
            {
                _customerFetchTask.Wait();
            }

            // Groups for someone other than the app user are named after that person, e.g. a
            // For.Name of X gives "X's Medications"; otherwise the base kind-based name applies.
            if (_scriptGroup != null && !_scriptGroup.IsAppUser)
            {
                return $"{_scriptGroup.For.Name}'s Medications";
            }
            return base.GetGroupNameForItem();
        }
    }
}
