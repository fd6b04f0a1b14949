/*
 * Backs a product detail screen. Navigation parameters supply the store, the product id or SKU, an
 * optional customer and sponsor data. The product is then fetched and wrapped in a plain or NDSS
 * view model, whose order state drives the quantity commands. Adding, incrementing and
 * decrementing all go through the order service's SetEcomItemQuantity, with sponsor tags read from
 * the product's extensions. An NDSS item also needs a customer: either passed in as FixedCustomer
 * or chosen in a dialog, with an NDSS number prompt when that customer lacks one. Constructor
 * subscriptions refetch on store change, attach reviews and keep CanManageNdssItems current, and
 * all are disposed with Disposables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using CustomerApi.Shared.DTO;
using BraraRen.DTO.Prescription;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Services.Ndss;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.Product;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using BraraRen.Mobile.Core.Services.User;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Product.Models;
using BraraRen.Mobile.Core.Screens.Ndss;
using ReactiveUI;
using System.Reactive.Linq;
using ShoppingApi.Shared.DTO.Product;
using BraraRen.Mobile.Core.Helpers.Ads;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Extensions;
using System.Threading.Tasks;
using Xamarin.Forms;
using BraraRen.DTO.Product;
using System.Reactive;
using System.Threading;
using DynamicData;
using Sentry;
using Serilog;
using BraraRen.DTO.Ndss;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Ndss;
using Prism.Navigation;

namespace BraraRen.Mobile.Core.Screens.Product;

/// <summary>
/// Implements IInvokeNdssNumberDialog by exposing the injected dialog factory as ViewModelFactory;
/// the ShowNdssNumberDialogAsync call in SelectCustomerForNdssItem is made on this instance through
/// that interface.
/// </summary>
public class ProductDetailViewModel : ViewModelBase, IInvokeNdssNumberDialog
{
  /// <summary>
  /// Services are held as Lazy and resolved on first access through the matching properties.
  /// </summary>
  private readonly Lazy<IUserService> _userService;

  private readonly Lazy<INdssService> _ndssServiceFactory;
  private readonly Lazy<IScriptListService> _scriptListServiceFactory;

  public INdssService NdssService => _ndssServiceFactory.Value;
  public IUserService UserService => _userService.Value;


  public IScriptListService ScriptListService => _scriptListServiceFactory.Value;

  private readonly Lazy<IProductService> _productService;
  private readonly Lazy<IOrderService> _orderService;
  private readonly Lazy<IMobileDialogService> _dialogService;
  public IProductService ProductService => _productService.Value;
  public IOrderService OrderService => _orderService.Value;
  public IMobileDialogService DialogService => _dialogService.Value;
  /// <summary>
  /// Builds an NdssDialogViewModel from a configuration; it is exposed only through the explicit
  /// interface member below.
  /// </summary>
  private Func<NdssDialogConfiguration, NdssDialogViewModel> _ndssDialogViewModelFactory;
  private StoreProductViewModel? _product;
  private ProductReviewsViewModel? _productReviews;
  private CustomerStubDTO? _fixedCustomer;
  /// <summary>
  /// Set to Restricted when the current order already holds this NDSS SKU and no customer is fixed;
  /// AddButtonTapped checks it before adding.
  /// </summary>
  private NdssOrderRestriction _ndssItemOrderRestriction;
  /// <summary>
  /// True when at least one customer on the account has an NDSS number; it is refreshed in
  /// InitializeAsync and after a customer is selected.
  /// </summary>
  private bool _anyCustomerHasNdssNumber;
  /// <summary>
  /// Kept equal to IsNdss &amp;&amp; AnyCustomerHasNdssNumber by the third constructor
  /// subscription.
  /// </summary>
  private bool _canManageNdssItems;

  Func<NdssDialogConfiguration, NdssDialogViewModel> IInvokeNdssNumberDialog.ViewModelFactory
    => _ndssDialogViewModelFactory;

  public string? StoreId { get; set; }

  public string? ProductId { get; set; }

  public string? ProductSku { get; set; }

  /// <summary>
  /// Holds the sponsor data from the "Extensions" navigation parameter, which Fetch forwards
  /// through BuildSponsorExtensions.
  /// </summary>
  public ProductSummaryExtensionsDTO? SummaryExtensions { get; set; }

  /// <summary>
  /// Returns false while no product has loaded.
  /// </summary>
  public bool IsNdss => Product?.IsNdss ?? false;
  public StoreProductViewModel? Product
  {
    get => _product;
    set => RaiseAndSetIfChanged(ref _product, value);
  }

  public ProductReviewsViewModel? ProductReviews
  {
    get => _productReviews;
    set => RaiseAndSetIfChanged(ref _productReviews, value);
  }

  public CustomerStubDTO? FixedCustomer
  {
    get => _fixedCustomer;
    set => RaiseAndSetIfChanged(ref _fixedCustomer, value);
  }

  public NdssOrderRestriction NdssItemOrderRestriction
  {
    get => _ndssItemOrderRestriction;
    set => RaiseAndSetIfChanged(ref _ndssItemOrderRestriction, value);
  }


  public bool AnyCustomerHasNdssNumber
  {
    get => _anyCustomerHasNdssNumber;
    set => RaiseAndSetIfChanged(ref _anyCustomerHasNdssNumber, value);
  }

  public bool CanManageNdssItems
  {
    get => _canManageNdssItems;
    set => RaiseAndSetIfChanged(ref _canManageNdssItems, value);
  }

  /// <summary>
  /// Filled by GetAllProducts; Swap and GetReloadProductIfNeeded pick entries from it.
  /// </summary>
  public List<StoreProductSummaryDTO>? AllProducts { get; set; }

  public ReactiveCommand<Unit, Unit>? AddButtonTappedCommand { get; set; }
  public ReactiveCommand<Unit, Unit>? DecrementCommand { get; set; }
  public ReactiveCommand<Unit, Unit>? IncrementCommand { get; set; }
  public ReactiveCommand<Unit, Unit>? ManageNdssItemsCommand { get; set; }

  /// <summary>
  /// Is zero when no product or limit has loaded, which makes SetQuantity reject any positive
  /// quantity.
  /// </summary>
  private int MaxQuantity => Product?.Product?.MaxPurchaseQuantity ?? 0;

  public ProductDetailViewModel(
    Lazy<ILogger> loggerFactory,
    Lazy<INavigationService> navigationServiceFactory,
    Lazy<IProductService> productService,
    Lazy<IOrderService> orderService,
    Lazy<IMobileDialogService> dialogService,
    Lazy<IUserService> userService,
    Lazy<IScriptListService> scriptListServiceFactory,
    Lazy<INdssService> ndssServiceFactory,
    Func<NdssDialogConfiguration, NdssDialogViewModel> ndssDialogViewModelFactory
  ) : base(loggerFactory, navigationServiceFactory)
  {
    this._productService = productService;
    this._orderService = orderService;
    this._dialogService = dialogService;
    this._userService = userService;
    _ndssServiceFactory = ndssServiceFactory;
    _scriptListServiceFactory = scriptListServiceFactory;
    _ndssDialogViewModelFactory = ndssDialogViewModelFactory;

    AddButtonTappedCommand = CreateCommand(AddButtonTapped);
    // Increment and decrement pass the current quantity plus or minus one to SetQuantity, which
    // enforces the cap. For example, quantity 3 with a maximum of 3 asks for 4 and shows the limit
    // toast.
    IncrementCommand = ReactiveCommand.CreateFromTask(() => SetQuantity(Product.OrderState.Quantity + 1))
      .WithGlobalExceptionHandler();
    DecrementCommand = ReactiveCommand.CreateFromTask(() => SetQuantity(Product.OrderState.Quantity - 1))
      .WithGlobalExceptionHandler();
    ManageNdssItemsCommand = CreateCommand(ManageNdssItems);

    // Refetch product when the store changes.
    this.WhenAnyValue(x => x.OrderService.CurrentOrder.Store)
      .DistinctUntilChanged(x => x?.StoreId)
      .Where(x => Product != null && x != null && x.StoreId != StoreId)
      .ObserveOn(SynchronizationContext.Current!)
      .Subscribe((async x =>
      {
        try
        {
          // StoreId must be updated before Fetch, because the request reads it; the filter above
          // only lets through a distinct store that differs from the loaded one, and only once a
          // product exists.
          StoreId = x.StoreId;

          await Fetch();
        }
        catch (Exception)
        {
          // Silence errors. It just means they might not have that in stock.
          Product.Product.Availability = "unavailable";
          Product.OrderState = new OrderItemState();
        }
      }))
      .DisposeWith(Disposables);

    // Creates the reviews view model the first time a rated product with a SKU appears; later
    // products only update its ProductSku.
    this
      .WhenAnyValue(x => x.Product)
      .Where(x => x?.Product?.Rating != null && !string.IsNullOrEmpty(x.Product.Sku))
      .Select(x => x.Product.Sku)
      .Subscribe(sku =>
      {
        (ProductReviews ??= new(loggerFactory, DialogService, ProductService, Disposables)).ProductSku = sku;
      })
      .DisposeWith(Disposables);

    // Recomputes CanManageNdssItems whenever either Product or AnyCustomerHasNdssNumber changes.
    this
      .WhenAnyValue(x => x.Product, x => x.AnyCustomerHasNdssNumber, (p, anyNdssCustomers)
        => (p?.IsNdss ?? false) && anyNdssCustomers)
      .Subscribe(x => CanManageNdssItems = x)
      .DisposeWith(Disposables);
  }

  public override async Task InitializeAsync(INavigationParameters parameters)
  {
    await base.InitializeAsync(parameters);

    // Values are read under the property names, except the sponsor extensions, which use the
    // "Extensions" key.
    StoreId = parameters.GetValue<string>(nameof(StoreId));
    ProductId = parameters.GetValue<string>(nameof(ProductId));
    ProductSku = parameters.GetValue<string>(nameof(ProductSku));
    FixedCustomer = parameters.GetValue<CustomerStubDTO>(nameof(FixedCustomer));
    SummaryExtensions = parameters.GetValue<ProductSummaryExtensionsDTO>("Extensions");
    // The NDSS customer lookup is awaited before the fetch starts, so AnyCustomerHasNdssNumber is
    // already set when the product arrives.
    var customersWithNdssNumbers = await UserService.GetCustomersWithNdssNumbers();
    AnyCustomerHasNdssNumber = customersWithNdssNumbers.Any();

    // The fetch is not awaited, so initialization finishes while the product loads; its exceptions
    // go through FireAndForgetSafeAsync.
    Fetch().FireAndForgetSafeAsync();
  }

  /// <summary>
  /// Adds only sponsor fields that are non-null, and returns an empty dictionary for a null source.
  /// For example, with only SponsorAdId set, the result holds the single entry "sponsor_ad_id".
  /// </summary>
  private Dictionary<string, string?> BuildSponsorExtensions(ProductSummaryExtensionsDTO? source)
  {
    Dictionary<string, string?> values = new();
    if (source == null) return values;

    if (source.SponsorAdId != null)
    {
      values.Add("sponsor_ad_id", source.SponsorAdId);
    }

    if (source.SponsorPageLocation != null)
    {
      values.Add("sponsor_page_location", source.SponsorPageLocation);
    }

    if (source.SponsorPageViewId != null)
    {
      values.Add("sponsor_page_view_id", source.SponsorPageViewId);
    }

    return values;
  }

  /// <summary>
  /// Builds the request from the current StoreId, ProductId and ProductSku. Assigning Product
  /// triggers the reviews and CanManageNdssItems subscriptions.
  /// </summary>
  private async Task Fetch(CancellationToken canceller = default)
  {
    // Don't use withGlobalExceptionHandler; it opens sentry up and causes errors to spiral out of control.
    var result = await ProductService.GetProductDetail(new()
    {
      StoreId = StoreId,
      ProductId = ProductId,
      ProductSku = ProductSku,
      Extensions = BuildSponsorExtensions(SummaryExtensions)
    }, canceller);
    // A null result and a result without a product are both handled by the alert below.
    var product = result?.Product;

    // A failed request or a missing product shows an alert and leaves the screen instead of
    // rendering an empty page.
    if (product == null)
    {
      // Bad things have happened.
      await DialogService.DisplayNativeAlertAsync("Product details unavailable", "This product may not be available at your current store", "OK");
      await NavigationService.GoBackAsync();
      return;
    }

    Product = GetViewModelForProduct(product);
    
    Logger.Information("{@Product}", Product);
  }

  /// <summary>
  /// Picks the NDSS subclass when the DTO's extensions mark it as an NDSS product; plain products
  /// skip the restriction and tracking setup.
  /// </summary>
  private StoreProductViewModel GetViewModelForProduct(StoreProductDetailsDTO product)
  {
    var newProduct = product.Extensions.IsNdssProduct
      ? new NdssStoreProductViewModel(product, OrderService)
      : new StoreProductViewModel(product, OrderService);

    if (newProduct is NdssStoreProductViewModel ndssProduct)
    {
      // Matches existing NDSS order items by SourceIdentifier against this product's SKU.
      var alreadyHasInOrder = OrderService.CurrentOrder.OrderItems
        .OfType<NdssOrderItem>()
        .Any(x => x.SourceIdentifier == product.Sku);

      // With a fixed customer the item stays Unrestricted even if it is already in the order.
      NdssItemOrderRestriction = alreadyHasInOrder && FixedCustomer == null
        ? NdssOrderRestriction.Restricted
        : NdssOrderRestriction.Unrestricted;

      // Scopes the order state to the fixed customer, or to none when it is null.
      newProduct.SetOrderItemStateTracking(FixedCustomer);
    }

    return newProduct;
  }

  /// <summary>
  /// Checks run in this order: the NDSS restriction, customer selection when none is fixed,
  /// availability, and then the add. A customer may therefore be chosen before an unavailable
  /// product is rejected.
  /// </summary>
  private async Task<Unit> AddButtonTapped(CancellationToken canceller)
  {
    var product = Product!;
    if (product.IsNdss && NdssItemOrderRestriction == NdssOrderRestriction.Restricted)
    {
      await DialogService.DisplayNativeAlertAsync("NDSS item already in cart",
        "Manage this item from the cart or NDSS items screen", "Ok");
      return Unit.Default;
    }

    if (product.IsNdss && FixedCustomer == null)
    {
      var hasSelectedCustomer = await SelectCustomerForNdssItem();

      if (!hasSelectedCustomer)
      {
        return Unit.Default;
      }
    }

    if (product.Product.Action == "unavailable") return Unit.Default;


    // Items already in the order are left unchanged here; their quantity changes go through the
    // increment and decrement commands.
    if (product.OrderState.Status == ItemInOrderStatus.NotInOrder)
    {
      await OrderService.SetEcomItemQuantity(product,
        new SponsorTags(product.Product.Extensions?.SponsorAdId, product.Product.Extensions?.SponsorPageLocation,
          product.Product.Extensions?.SponsorPageViewId), 1);
    }

    return Unit.Default;
  }

  /// <summary>
  /// Only the upper bound is checked here. With a maximum of 5, a request for 6 shows the toast and
  /// leaves the order untouched, while a decrement from 1 passes 0 to the order service.
  /// </summary>
  public async Task SetQuantity(int newQuantity)
  {
    if (newQuantity > MaxQuantity)
    {
      TryShowToast($"You cannot order more than {MaxQuantity} of this item.");
      return;
    }

    // just to be safe...
    newQuantity = Math.Min(newQuantity, MaxQuantity);

    await OrderService.SetEcomItemQuantity(Product!,
      new SponsorTags(Product?.Product.Extensions?.SponsorAdId, Product?.Product.Extensions?.SponsorPageLocation,
        Product?.Product.Extensions?.SponsorPageViewId), newQuantity);
    Logger.Information("Update Qty");
  }

  /// <summary>
  /// Asks for customer and NDSS number when order doesn't have a pre-selected customer.
  /// </summary>
  private async Task<bool> SelectCustomerForNdssItem()
  {
    // A single customer is taken without a dialog. Otherwise the list puts Self first, then sorts
    // by given name ignoring case, and shows each NDSS number as a subtitle.
    var userProfile = await UserService.FetchUserProfile();

    CustomerStubDTO? customer;
    if (userProfile.Customers.Count == 1)
    {
      customer = userProfile.Customers.First();
    }
    else
    {
      customer = await DialogService.Choose(
        $"Who is this product for?",
        userProfile.Customers.OrderByDescending(x => x.RelationshipKind == CustomerRelationshipKind.Self)
          .ThenBy(
            x => x.GivenName,
            StringComparer.OrdinalIgnoreCase)
          .ToList(),
        x => $"{x.GivenName} {x.Surname}",
        subtitleSelector: x => x.NdssNumber != null ? $"NDSS {x.NdssNumber}" : "",
        continueText: "Continue", iconImage: Images.Ndss);
    }

    // Dismissing the chooser returns false, so AddButtonTapped adds nothing.
    if (customer == null)
      return false;

    // A customer without an NDSS number is prompted for one, and any outcome other than Continue
    // cancels the add.
    if (string.IsNullOrWhiteSpace(customer?.NdssNumber)
        && await this.ShowNdssNumberDialogAsync(customer!, x =>
          x.SetResult = NdssSetResult.AfterPrompt) != NdssDialogOutcome.Continue)
      return false;

    // Refreshes the flag, since the dialog may have just stored a number.
    var customersWithNdssNumbers = await UserService.GetCustomersWithNdssNumbers();
    AnyCustomerHasNdssNumber = customersWithNdssNumbers.Any();
    FixedCustomer = customer;
    Product.SetOrderItemStateTracking(FixedCustomer);
    // Clears FixedCustomer once the quantity falls back to zero. Skip(1) ignores the current
    // value, so a sequence of 0, then 1, then 0 fires on the last 0, and Take(1) ends the
    // subscription after that.
    Product.WhenAnyValue(x => x.OrderState)
      .Select(x => x.Quantity)
      .DistinctUntilChanged()
      .Skip(1)
      .Where(x => x == 0)
      .Take(1)
      .Subscribe(_ => FixedCustomer = null)
      .DisposeWith(Disposables);
    return true;
  }

  /// <summary>
  /// Uses the cached prescriptions, and fetches fresh ones when the cache or its NdssProducts is
  /// null. It offers one option per customer with an NDSS number: add when this SKU is not in their
  /// list, remove when it is.
  /// </summary>
  private async Task ManageNdssItems(CancellationToken ct)
  {
    var customersWithNdssNumbers = await UserService.GetCustomersWithNdssNumbers();
    var thisProductInListByCustomer = (await ScriptListService.GetCachedCustomerPrescriptions())?.NdssProducts
                                      ?? (await ScriptListService.FetchCustomerPrescriptions(new(), ct)).NdssProducts;

    // Grouping by customer keeps the first entry each, so ToDictionary does not throw on duplicate
    // entries.
    var thisProductInList = thisProductInListByCustomer?.Where(x => x.Identifier == Product.Product.Sku)
      .GroupBy(x => x.CustomerId)
      .ToDictionary(x => x.Key, x => x.First());

    var options = customersWithNdssNumbers.Select(c =>
    {
      var productExistsInDetails = thisProductInList?.GetValueOrDefault(c.CustomerId);

      var isAdd = productExistsInDetails == null;
      // The Self customer reads as "my list", and others by given name in possessive form.
      var name = c.RelationshipKind == CustomerRelationshipKind.Self ? "my" : $"{c.GivenName}'s";
      var message = $"{(isAdd ? "Add product to" : "Remove product from")} {name} list";
      var successMessage = isAdd ? "Product added to list" : "Product removed from list";
      return new
      {
        Customer = c, CustomerProduct = productExistsInDetails,
        Message = message,
        SuccessMessage = successMessage,
        Action = isAdd
          ? (Func<Task>)(async () =>
          {
            await NdssService.AddNdssProductToList(c.CustomerId, Product.Product.Sku,
              Product.Product.Name, ct);
          })
          : async () =>
          {
            await NdssService.RemoveNdssProductFromList(c.CustomerId, Product.Product.Sku, ct);
          }
      };
    }).ToList();

    // Returns null when the chooser is dismissed, and nothing is changed.
    var result = await DialogService.Choose("What do you want to do?", options,
      x => x.Message, iconImage: Images.Ndss);

    if (result == null)
    {
      return;
    }

    await result.Action();
    // force refresh.
    await ScriptListService.FetchCustomerPrescriptions(new(), ct);

    // The success toast shows only after the action and the refresh have both completed.
    TryShowToast(result.SuccessMessage);
  }

  /// <summary>
  /// When neither an id nor a SKU is set, loads the product list and adopts the first result's
  /// store and product id; an empty list makes First throw.
  /// </summary>
  private async Task GetReloadProductIfNeeded()
  {
    if (ProductId == null && ProductSku == null)
    {
      await GetAllProducts();
      var firstProduct = AllProducts.First();
      StoreId = firstProduct.StoreId;
      ProductId = firstProduct.ProductId;
    }
  }

  /// <summary>
  /// Searches the current StoreId with a fixed query and replaces AllProducts with the results.
  /// </summary>
  private async Task GetAllProducts()
  {
    var _ = OrderService.CurrentOrder.Store.StoreId;

    var results = await ProductService.GetProductList(new()
    {
      StoreId = StoreId,
      Parameters =
      {
        StoreId = StoreId,
        Query = "Revlon ColorStay Brow Creator Soft Blonde"
      }
    });

    AllProducts = results.Results.ToList();
  }

  /// <summary>
  /// Loads the list if it is absent, then picks a random product by ordering on fresh GUIDs. It
  /// starts a fetch for that product with StoreId unchanged.
  /// </summary>
  public async void Swap()
  {
    if (AllProducts == null)
    {
      await GetAllProducts();
    }

    ProductId = AllProducts.OrderByDescending(_ => Guid.NewGuid()).First().ProductId;
    Fetch();
  }
}
