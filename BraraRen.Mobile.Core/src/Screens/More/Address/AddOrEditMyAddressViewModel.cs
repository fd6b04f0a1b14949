/*
 * Drives a screen for adding, editing or removing a customer address. While no address is
 * selected, each change of Query runs an address-suggestion lookup. Picking a suggestion fetches
 * its place details into SelectedAddress, which stops further lookups and enables saving. Save
 * turns the selection plus the user-edited fields into a customer address, optionally sends it to
 * the user service, and navigates back with it. Delete confirms first and then sends the same
 * address flagged as deleted. InitializeAsync must run first, since it chooses the mode, prefills
 * an existing address and turns SaveAddress on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Address;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Screens.More.Address
{
    public partial class AddOrEditMyAddressViewModel : ObservableViewModelBase
    {
        /// <summary>
        /// Services are resolved only on first access through the matching public properties below.
        /// </summary>
        private readonly Lazy<IAddressService> _addressService;
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;

        /// <summary>
        /// Set only from an incoming address in InitializeAsync, so it stays null in add mode and
        /// new addresses are sent without an id.
        /// </summary>
        private string _customerAddressId;

        [ObservableProperty]
        private AddOrEdit? _mode;

        [ObservableProperty]
        private AddOrEditAddressContext _context;

        [ObservableProperty]
        private string _query;

        [ObservableProperty]
        private string _sessionGuid;

        /// <summary>
        /// Bound suggestion list; it is emptied on selection and becomes null if a lookup fails.
        /// </summary>
        [ObservableProperty]
        private List<BraraRen.DTO.Address.AddressSuggestionDTO> _suggestionsResponse;
        
        /// <summary>
        /// Non-null means an address is chosen: it disables the suggestion pipeline and, through
        /// the second subscription, enables saving.
        /// </summary>
        [ObservableProperty]
        private BraraRen.DTO.Address.GetPlaceDetailsResponseDTO _selectedAddress;

        [ObservableProperty]
        private bool _canSave;

        [ObservableProperty]
        private string _label;

        [ObservableProperty]
        private string _line3;

        /// <summary>
        /// Kept apart from the looked-up address and written to Line2 by ToCustomerAddressDTO, so
        /// the user's unit entry wins over the place details.
        /// </summary>
        [ObservableProperty]
        private string _unitApartment;

        [ObservableProperty]
        private bool _setAsPrimary;

        /// <summary>
        /// When false, Save skips the server and only returns the built address to the previous
        /// page.
        /// </summary>
        [ObservableProperty]
        private bool _saveAddress;

        public  IAddressService AddressService => _addressService.Value;
        public  IUserService UserService => _userService.Value;
        public  IOrderService OrderService => _orderService.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;

        public ReactiveCommand<string, List<BraraRen.DTO.Address.AddressSuggestionDTO>> GetSuggestionsCommand { get; set; }
        public ReactiveCommand<BraraRen.DTO.Address.AddressSuggestionDTO, Unit> AddressSelectedCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }
        public ReactiveCommand<Unit, Unit> DeleteCommand { get; set; }

        public AddOrEditMyAddressViewModel(Lazy<Serilog.ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IAddressService> addressService,
            Lazy<IUserService> userService,
            Lazy<IMobileDialogService> mobileDialogService,
            Lazy<IOrderService> orderService) : base(loggerFactory, navigationServiceFactory)
        {
                _addressService = addressService;
                _userService = userService;
                _mobileDialogService = mobileDialogService;
                _orderService = orderService;
                GetSuggestionsCommand = ReactiveCommand.CreateFromTask<string, List<BraraRen.DTO.Address.AddressSuggestionDTO>>(async x => await GetSuggestions(x)).WithGlobalExceptionHandler();
                AddressSelectedCommand = ReactiveCommand.CreateFromTask<BraraRen.DTO.Address.AddressSuggestionDTO>(async x => await AddressSelected(x)).WithGlobalExceptionHandler();
                SaveCommand = CreateCommand(Save);
                DeleteCommand = CreateCommand(Delete);
  
                // WhenAnyValue emits once at construction, when Query is still null, so the first
                // run yields an empty list. The filter reads the field, so no lookups run once an
                // address is selected.
                this.WhenAnyValue(x => x.Query, x => x.SelectedAddress)
                .Where(x => _selectedAddress == null)
                .Select(x =>
                {
                    // Switch forwards results only from the latest execution, so a slow reply for
                    // an older query cannot overwrite newer suggestions.
                    var p = GetSuggestionsCommand.Execute(x.Item1);
                    return p;
                })
                .Switch()
                .Subscribe(x => {
                    SuggestionsResponse = x;
                });

                // Keeps CanSave equal to whether SelectedAddress is non-null, which is the guard
                // Save checks.
                this.WhenAnyValue(x => x.SelectedAddress)
                    .Select(x => x != null)
                    .Subscribe(x =>
                    {
                        CanSave = x;
                    });
        }

        private async Task Save(CancellationToken canceller)
        {
            // Also keeps the dereference of the selected address below from running with no
            // selection.
            if (!CanSave) return;

            var address = _selectedAddress.Address;
                
                // Record copy that overrides the id and the fields the user can edit on this
                // screen. Primary comes only from SetAsPrimary, because the converter does not set
                // it.
                var customerAddress = ToCustomerAddressDTO(address) with
                {
                    CustomerAddressId = _customerAddressId,
                    Label = Label,
                    Line3 = Line3,
                    Primary = SetAsPrimary
                };

                if (SaveAddress)
                {
                    try
                    {
                        await UserService.UpdateAddress(new BraraRen.DTO.Address.UpdateAddressRequestDTO
                        {
                            Address = customerAddress
                        }, canceller);

                        // Reloads the profile after the update, so the cached addresses include
                        // the change before returning.
                        await UserService.FetchUserProfile(false, canceller);


                        // A primary address is also pushed onto the current order's billing
                        // details.
                        if (SetAsPrimary)
                        {
                            await UpdateCurrentOrderAddress(customerAddress);
                        }

                    }
                    catch (Exception ex)
                    {
                        // On failure the screen stays open and nothing is passed back.
                        Logger.Error(ex, "When updating address");
                        await MobileDialogService.ShowError("add or update your address");
                        return;
                    }
                }

                // The caller receives the built address under the "Address" key, whether or not it
                // was sent to the server.
                await NavigationService.GoBackAsync(("Address", customerAddress));
        }

        private async Task UpdateCurrentOrderAddress(CustomerAddressDTO customerAddress)
        {
            // Does nothing when there is no current order or it has no billing details.
            if (OrderService.CurrentOrder?.BillTo == null)
                return;

            OrderService.CurrentOrder.BillTo.UpdateAddress(customerAddress);

            await OrderService.SaveOrder(false);
        }

        private async Task Delete(CancellationToken canceller)
        {
            // Declining the confirmation leaves everything unchanged.
            if (!await MobileDialogService.DisplayNativeAlertAsync("Remove address?", "Are you sure you want to remove this address?", "Yes", "Not right now"))
            {
                return;
            }

            var address = _selectedAddress.Address;
            // Deletion uses the same update call, with the Deleted flag set and the stored id
            // identifying the record.
            var customerAddress = ToCustomerAddressDTO(address) with
            {
                Deleted = true,
                CustomerAddressId = _customerAddressId
            };


            try
            {
                await UserService.UpdateAddress(new BraraRen.DTO.Address.UpdateAddressRequestDTO
                {
                    Address = customerAddress
                }, canceller);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "When deleting address");
                await MobileDialogService.ShowError("delete your address");
                return;
            }

            // The "RemoveAddress" key tells the previous page which address was removed.
            await NavigationService.GoBackAsync(("RemoveAddress", customerAddress));
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Read whatever the caller passed; it is only stored for binding here.
            var context = parameters.GetValue<AddOrEditAddressContext>("Context");
            
            Context = context;

            // A passed address means an existing one is being edited. Without it the screen starts
            // empty in add mode.
            var address = parameters.GetValue<BraraRen.DTO.User.CustomerAddressDTO>("Address");
            if (address != null) { 
                _customerAddressId = address.CustomerAddressId;
                // An explicit "AddOrEdit" parameter overrides the default Edit mode.
                Mode = parameters.GetValue< AddOrEdit?> ("AddOrEdit") ?? AddOrEdit.Edit;

                Label = address.Label;
                Line3 = address.Line3;
                // The stored Line2 is shown as the unit or apartment field, mirroring how
                // ToCustomerAddressDTO writes it back.
                UnitApartment = address.Line2;
                SetAsPrimary = address.Primary;
                // Prefilling the selection enables Save and Delete at once and suppresses
                // suggestion lookups.
                SelectedAddress = new BraraRen.DTO.Address.GetPlaceDetailsResponseDTO
                {
                    Address = ToAddressDTO(address)
                };
            }
            else 
            {
                Mode = AddOrEdit.Add;
            }

            // Set in both branches, so by default saving persists to the server.
            SaveAddress = true;            
        }

        private BraraRen.DTO.Address.AddressDTO ToAddressDTO(CustomerAddressDTO address) 
        {
            // Maps the customer record's id into Id so the value can stand in for a looked-up
            // place.
            return new BraraRen.DTO.Address.AddressDTO
            {
                Country = address.Country,
                Id = address.CustomerAddressId,
                Lat = address.Lat,
                Lng = address.Lng,
                Line1 = address.Line1,
                Line2 = address.Line2,
                Line3 = address.Line3,
                Postcode = address.Postcode,
                Suburb = address.Suburb,
                StateOrProvince = address.StateOrProvince,
                Label = address.Label
            };
        }

        private CustomerAddressDTO ToCustomerAddressDTO(BraraRen.DTO.Address.AddressDTO address)
        {
            // Id is not copied here; callers set CustomerAddressId themselves with a record copy.
            return new CustomerAddressDTO
            { 
                Line2 = _unitApartment,
                Line1 = address.Line1,
                Line3 = address.Line3,
                Country = address.Country,
                Lat = address.Lat,
                Lng = address.Lng,
                Postcode = address.Postcode,
                Suburb = address.Suburb,
                StateOrProvince = address.StateOrProvince,
                Label = address.Label
            };
        }

        
        private async Task<List<BraraRen.DTO.Address.AddressSuggestionDTO>> GetSuggestions(string query)
        {
            try
            {
                // Null, empty or blank queries return an empty list without calling the service.
                if (string.IsNullOrWhiteSpace(query))
                {
                    return new List<BraraRen.DTO.Address.AddressSuggestionDTO>();
                }

                Logger.Information("{query}", query);

                // The session id goes with every lookup and with the place-details call that ends
                // the session.
                var suggestionsResponse = await AddressService.GetAddressSuggestion(new BraraRen.DTO.Address.GetAddressSuggestionRequestDTO { Query = query, SessionId = SessionGuid });
                
                Logger.Information("{@Suggestions}", suggestionsResponse.Suggestions);

                return suggestionsResponse?.Suggestions ?? new List<BraraRen.DTO.Address.AddressSuggestionDTO>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to get address suggestions");
            }

            // Reached only after an exception, so the subscriber then assigns null to
            // SuggestionsResponse.
            return null;
        }
        
        public async Task AddressSelected(BraraRen.DTO.Address.AddressSuggestionDTO addressSuggestion)
        {
            if (addressSuggestion == null)
                return;

            // Clears the list before the details request so the dropdown closes right away.
            SuggestionsResponse = new List<BraraRen.DTO.Address.AddressSuggestionDTO>();

            try
            {
                var placeDetailsResponse = await AddressService.GetPlaceDetails(new BraraRen.DTO.Address.GetPlaceDetailsRequestDTO
                {
                    PlaceId = addressSuggestion.PlaceId,
                    SessionId = SessionGuid,
                    RelatedSuggestion = addressSuggestion
                });

                // Setting this enables saving and stops the suggestion pipeline.
                SelectedAddress = placeDetailsResponse;

                // Cleared after a successful selection; it is not reset anywhere else here.
                SessionGuid = null;
            }
            catch (Exception)
            {
            }
        }
    }
}
