/*
 * Backs the checkout step where the user picks a delivery address and contact details for an order
 * consignment. InitializeAsync takes the consignment and its kind, fills in contact details
 * (falling back to stored defaults), loads the cached profile addresses into a DynamicData cache
 * exposed as SavedAddresses, and preselects the address matching the consignment. Other pages hand
 * back new or edited addresses and contact details through OnNavigatedTo. Two reactive
 * subscriptions keep the contact summary and AllDetailsValid current, and Save proceeds only when
 * that flag is set, returning an updated copy of the consignment.
 */
using System.Collections.ObjectModel;
using DynamicData;
using DynamicData.Binding;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Helpers.Selectable;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Address;
using Prism.AppModel;
using Prism.Navigation;
using ReactiveMarbles.Mvvm;
using Serilog;
using System.Reactive;
using System.Reactive.Linq;
using Humanizer;
using BraraRen.Mobile.Core.Screens.More.Address;
using BraraRen.Mobile.Core.Screens.Order.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.User;
using ReactiveUI;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.Enum;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout;

public class SetAddressViewModel : ViewModelBase
{
    /// <summary>
    /// These services are resolved only on first use, through the public properties below.
    /// </summary>
    private readonly Lazy<IAddressService> _addressService;
    private readonly Lazy<IUserService> _userService;
    private readonly Lazy<IOrderPreferencesService> _orderPreferencesService;
    private readonly Lazy<IMobileDialogService> _mobileDialogService;

    private readonly ReadOnlyObservableCollection<Selectable<CustomerAddressDTO>> _savedAddresses;
    private bool _contactDetailsValid;
    private bool _allDetailsValid;
    private CustomerAddressDTO? _selectedAddress;
    private OrderConsignmentKind _consignmentKind;
    /// <summary>
    /// Set in InitializeAsync. Save copies it, so it must be initialised before Save runs.
    /// </summary>
    private OrderConsignment _consignment = null!;
    private ContactDetailsOnly? _contactDetails;
    private string? _contactDetailsDescription;
    public IAddressService AddressService => _addressService.Value;
    public IUserService UserService => _userService.Value;
    public IOrderPreferencesService OrderPreferencesService => _orderPreferencesService.Value;
        
    public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        
    public ReadOnlyObservableCollection<Selectable<CustomerAddressDTO>> SavedAddresses => _savedAddresses;
    public bool ContactDetailsValid
    {
        get => _contactDetailsValid;
        set => RaiseAndSetIfChanged(ref _contactDetailsValid, value);
    }

    public bool AllDetailsValid
    {
        get => _allDetailsValid;
        set => RaiseAndSetIfChanged(ref _allDetailsValid, value);
    }

    public CustomerAddressDTO? SelectedAddress
    {
        get => _selectedAddress;    
        set => RaiseAndSetIfChanged(ref _selectedAddress, value);
    }

    public OrderConsignmentKind ConsignmentKind
    {
        get => _consignmentKind;
        set => RaiseAndSetIfChanged(ref _consignmentKind, value);
    }

    public OrderConsignment Consignment
    {
        get => _consignment;
        set => RaiseAndSetIfChanged(ref _consignment, value);
    }

    public ContactDetailsOnly? ContactDetails
    {
        get => _contactDetails;
        set => RaiseAndSetIfChanged(ref _contactDetails, value);
    }

    public string? ContactDetailsDescription
    {
        get => _contactDetailsDescription;
        set => RaiseAndSetIfChanged(ref _contactDetailsDescription, value);
    }

    public ReactiveCommand<Unit, Unit> AddNewAddressCommand { get; set; }
    public ReactiveCommand<Unit, Unit> EditContactDetailsCommand { get; set; }
    public ReactiveCommand<Selectable<CustomerAddressDTO>, Unit> RemoveAddressCommand { get; set; }
    public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }

    /// <summary>
    /// Keyed by CustomerAddressId, so adding an entry with an existing id replaces that entry. New
    /// and temporary addresses get a Guid before they are added, so they always have a key.
    /// </summary>
    private readonly SourceCache<Selectable<CustomerAddressDTO>, string> _sourceCache = new(x => x.Item.CustomerAddressId!);

    public SetAddressViewModel(
        Lazy<ILogger> loggerFactory,
        Lazy<INavigationService> navigationServiceFactory,
        Lazy<IAddressService> addressService,
        Lazy<IMobileDialogService> mobileDialogService, 
        Lazy<IOrderPreferencesService> orderPreferencesService,
        Lazy<IUserService> userService)
        : base(loggerFactory, navigationServiceFactory)
    {
        _addressService = addressService;
        _mobileDialogService = mobileDialogService;
        _orderPreferencesService = orderPreferencesService;
        _userService = userService;
        AddNewAddressCommand = CreateCommand(AddNewAddress);
        EditContactDetailsCommand = CreateCommand(EditContactDetails);
        RemoveAddressCommand = CreateCommand<Selectable<CustomerAddressDTO>>(RemoveAddress);
        SaveCommand = CreateCommand(Save);

        // Bind has to run in the constructor because it assigns the readonly _savedAddresses
        // through its out parameter. The pipeline is disposed along with Disposables.
        _sourceCache.Connect()
            .Bind(out _savedAddresses)
            .DisposeMany()
            .Subscribe()
            .DisposeWith(Disposables);

        this.WhenAnyValue(x => x.ContactDetails)
            .Subscribe(x =>
            {
                ContactDetailsValid = x?.Valid ?? false;
                // Puts name, email and phone on separate lines. With null details this gives a
                // single space plus two line breaks, which is whitespace only, so the prompt is
                // shown instead. With only an email set, the result is a line holding just a
                // space, then the email, then an empty phone line.
                var displayText = string.Join(Environment.NewLine, new[]
                {
                    x?.GivenName + " " + x?.FamilyName,
                    x?.Email,
                    x?.Phone ?? ""
                });

                if (string.IsNullOrWhiteSpace(displayText))
                {
                    displayText = "Tap to set contact details";

                }
                ContactDetailsDescription = displayText;
            });

        // Valid contact details are always needed. An address is also needed unless the kind is Pickup.
        // ConsignmentKind is read here but not watched, so a kind change has no effect until
        // contact validity or the address changes.
        this.WhenAnyValue(x => x.ContactDetailsValid, x => x.SelectedAddress,
                (c,a) => c && (ConsignmentKind == OrderConsignmentKind.Pickup || a != null))
            .Subscribe(x => {
                AllDetailsValid = x;
            });
    }
        
    public async Task AddNewAddress(CancellationToken ct)
    {
        // OnNavigatedTo reads any "Address" parameter passed back to this page.
        await NavigationService.NavigateAsync(nameof(AddOrEditMyAddressPageFromCheckout), ("Context", AddOrEditAddressContext.Checkout));
    }
        
    public async Task EditContactDetails(CancellationToken ct)
    {
        // Passing a new empty instance when none is set means the target page never receives null.
        // Edited details come back through the ContactDetailsOnly parameter handled in
        // OnNavigatedTo.
        await NavigationService.NavigateAsync(nameof(EnterContactDetailsOnlyPage), (nameof(ContactDetailsOnly), ContactDetails ?? new ContactDetailsOnly()));
    }
        
    public async Task RemoveAddress(Selectable<CustomerAddressDTO> address, CancellationToken ct)
    { 
        // Only the local cache changes here; this method makes no address service call.
        _sourceCache.Remove(address);

        if (address.Selected)
        {
            // Clearing the selection sets SelectedAddress to null, which re-runs the validity
            // check. AllDetailsValid then drops unless the kind is Pickup.
            SetSelectedAddress(null);
        }
    }

    public async Task Save(CancellationToken ct)
    {
        if (!AllDetailsValid)
        {
            await MobileDialogService.DisplayNativeAlertAsync("Complete details", "Please complete all details to proceed", "Ok");
            return;
        }

        // The with expression makes a shallow copy of the consignment, so the updates apply to the
        // copy and Consignment itself is left as it was.
        var updatedConsignment = Consignment with { };
        updatedConsignment.UpdateAddress(SelectedAddress);
        updatedConsignment.UpdateContactDetails(ContactDetails);
            
        await NavigationService.GoBackAsync((nameof(OrderConsignment), updatedConsignment), (nameof(OrderConsignmentKind), ConsignmentKind));
    }
        
    public override async Task InitializeAsync(INavigationParameters? parameters)
    {
        await base.InitializeAsync(parameters);
        // A missing kind defaults to Pickup. A missing consignment is created with that kind's
        // name as its Kind string.
        ConsignmentKind = parameters.GetValue<OrderConsignmentKind?>(nameof(OrderConsignmentKind)) ?? OrderConsignmentKind.Pickup;
        Consignment = parameters.GetValue<OrderConsignment?>(nameof(OrderConsignment)) ?? new OrderConsignment
        {
            Kind = ConsignmentKind.ToString()
        };

        // Contact details are taken from the consignment first. The stored defaults are fetched
        // only when those details are empty.
        ContactDetails = new ContactDetailsOnly(Consignment);
        if(ContactDetails.IsEmpty){
            ContactDetails = await OrderPreferencesService.GetDefaultContactDetails();
        }

        var profile = await UserService.GetCachedUserProfile();
        var addresses = profile.Addresses;
        
        // The addresses must be in the cache before the consignment is matched below, because the
        // match scans SavedAddresses.
        _sourceCache.Edit(x => x.AddOrUpdate(Selectable.FromItems(addresses)));

        // The parameter is read again instead of using Consignment, so a consignment created above
        // as a default never triggers matching.
        var orderConsignment = parameters.GetValue<OrderConsignment?>(nameof(OrderConsignment));
        if (orderConsignment is not null)
        {
            SelectOrAddOrderConsignment(orderConsignment);
        }
    }

    private void SelectOrAddOrderConsignment(OrderConsignment consignment)
    {
        // Saved addresses without both coordinates are skipped. Coordinates are compared after
        // rounding to three decimals, so -33.86785 and -33.8681 both become -33.868 and count as
        // the same place. A missing consignment coordinate is replaced by -1 before rounding.
        var match = SavedAddresses
            .Where(x => x.Item.Lat is not null && x.Item.Lng is not null)
            .FirstOrDefault(x =>
                Math.Round(x.Item.Lat!.Value, 3) == Math.Round(consignment.Lat ?? -1, 3) &&
                Math.Round(x.Item.Lng!.Value, 3) == Math.Round(consignment.Lng ?? -1, 3));
        
        if (match != null)
        {
            SetSelectedAddress(match);
            return;
        }

        if (consignment.Lat is not null && consignment.Lng is not null)
        {
            // If the address doesn't match an existing address, create a temporary address to add to the list and select it
            var temporaryAddress = new CustomerAddressDTO
            {
                CustomerAddressId = Guid.NewGuid().ToString(),
                Country = consignment.Country,
                Label = consignment.Label,
                Lat = consignment.Lat,
                Lng = consignment.Lng,
                Line1 = consignment.Line1,
                Line2 = consignment.Line2,
                Line3 = consignment.Line3,
                Postcode = consignment.Postcode,
                Suburb = consignment.Locality,
                StateOrProvince = consignment.Region
            };

            // The temporary address uses a fresh Guid as its cache key and maps Locality to Suburb
            // and Region to StateOrProvince. It exists only in the local cache.
            var temporarySelectable = Selectable.FromItem(temporaryAddress);
            _sourceCache.Edit(x => x.AddOrUpdate(temporarySelectable));
            
            SetSelectedAddress(temporarySelectable);
        }
    }
    
    public override void OnNavigatedTo(INavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);

        if (parameters != null)
        {
            var address = parameters.GetValue<CustomerAddressDTO?>("Address");
            if (address is not null)
            {
                if (address.CustomerAddressId is null)
                {
                    // The cache key selector needs an id, so an address returned without one gets
                    // a new Guid. An address returned with an existing id replaces that cached
                    // entry.
                    address.CustomerAddressId = Guid.NewGuid().ToString();
                }
                var selectable = Selectable.FromItem(address);
                _sourceCache.AddOrUpdate(selectable);
                
                SetSelectedAddress(selectable);
            }
        }

        if (parameters != null)
        {
            var contactDetails = parameters.GetValue<ContactDetailsOnly?>(nameof(ContactDetailsOnly));
            if (contactDetails is not null)
            {
                // Setting this re-runs the summary subscription, which updates ContactDetailsValid
                // and, through it, AllDetailsValid.
                ContactDetails = contactDetails;
            }
        }
    }

    public void SetSelectedAddress(Selectable<CustomerAddressDTO>? address)
    {
        // Passing the address that is already selected toggles it off, so tapping a selected row
        // clears the selection.
        if (address?.Selected == true)
        {
            address = null;
        }
        foreach (var item in SavedAddresses)
        {
            // Every item's flag is reassigned, so passing null clears all of them.
            item.Selected = item == address;
        }

        SelectedAddress = address?.Item;
    }

    public void EditAddress(Selectable<CustomerAddressDTO> address)
    {
        // If the edited address comes back through the "Address" parameter with the same
        // CustomerAddressId, OnNavigatedTo replaces the cached entry.
        NavigationService.NavigateAsync(nameof(AddOrEditMyAddressPageFromCheckout), 
            ("Address", address.Item), 
            (nameof(AddOrEdit), AddOrEdit.EditNotDelete),
            ("Context", AddOrEditAddressContext.Checkout));
    }
}
