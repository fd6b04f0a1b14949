/*
 * Represents a medication line in the order cart and opens that medication's detail page on
 * request. The command reads the medication list from the cache and fetches from the service only
 * when the cache has no medications. It then matches the item's SourceIdentifier to a
 * ProcurementCode, builds a MedicationViewModel through a factory resolved from the container, and
 * navigates to the detail page. A missing match or any exception shows a toast instead of
 * navigating, and IsBusy is reset on every path.
 */
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Medication.Models;
using BraraRen.Mobile.Core.Services.Medication;
using BraraRen.Mobile.Core.Services.Order;
using Prism.Ioc;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Screens.Order.Cart
{
    public class MedicationOrderItemViewModel
        : OrderItemViewModel, IRegisterAsSelf
    {
        private readonly IMedicationService _medicationService;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Backing field for IsBusy, so that setting it raises change notification only when the
        /// value actually changes.
        /// </summary>
        private bool _isBusy;

        public override string Image => "https://i.imgur.com/26csO0f.png";

        public ReactiveCommand<Unit, Unit> ShowMedicationDetailCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set => this.RaiseAndSetIfChanged(ref _isBusy, value);
        }

        public MedicationOrderItemViewModel(IOrderService orderService,
                                            INavigationService navigationService,
                                            IMedicationService medicationService)
            : base(orderService)
        {
            _medicationService = medicationService;
            _navigationService = navigationService;

            ShowMedicationDetailCommand = ReactiveCommand
                .CreateFromTask(ShowMedicationDetail)
                .WithGlobalExceptionHandler();
        }

        private async Task ShowMedicationDetail()
        {
            try
            {
                var medicationListResult = await _medicationService.GetCachedMedicationList();
                // IsBusy is raised only before the network fetch, so a cache hit never shows a
                // busy state.
                if (!medicationListResult.Medications.Any())
                {
                    IsBusy = true;
                    medicationListResult = await _medicationService.FetchMedicationList(new());
                }

                // The medication is matched on ProcurementCode, and the first customer in the
                // result is always the one used.
                var medication = medicationListResult.Medications.FirstOrDefault(m => m.ProcurementCode == Item.SourceIdentifier);
                var customer = medicationListResult.Customers.FirstOrDefault();
                // If either lookup finds nothing, the method returns after the toast; the finally
                // block still clears IsBusy.
                if (customer is null || medication is null)
                {
                    ShowToast("Medication details unavailable");
                    return;
                }
                // The factory is resolved from the Prism container on each call, with the customer
                // and medication passed in that order.
                var medicationViewModel = PrismApplicationBase.Current.Container.Resolve<Func<BraraRen.DTO.Medication.CustomerStubDTO, BraraRen.DTO.Medication.MedicationDTO, MedicationViewModel>>().Invoke(customer, medication);

                await _navigationService.NavigateAsync("MedicationDetailPage", ("medication", medicationViewModel));
            }
            catch (Exception)
            {
                // Every exception thrown by the cache read, fetch, resolve or navigation ends
                // here, so it never reaches the command's own exception handler.
                ShowToast("Something went wrong while fetching medication details");
                return;
            }
            finally
            {
                // Runs after both the early return and the catch, so the busy flag is cleared
                // whatever the outcome.
                IsBusy = false;
            }
        }
    }
}
