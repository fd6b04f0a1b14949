/*
 * Runs a product search screen. Typed text and the current store feed a throttled reactive
 * pipeline that runs the search command and merges the returned products into the shown list. A
 * category drill-down keeps a stack of earlier selections so the user can browse deeper and step
 * back. The store follows the order service's current order, and each change of store id refetches
 * the categories and resets the drill-down. Searches send the query, the selected category slug
 * with its parent's slug, and the sort settings to the product service. Result rows add one unit
 * to the cart on first tap, or offer remove or update through a dialog.
 */
using Humanizer;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Helpers.Ads;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Product.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.Product;
using NodaTime;
using ReactiveUI;
using Serilog;
using ShoppingApi.Shared.DTO.Product;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Product;
using BraraRen.DTO.Shared;
using BraraRen.DTO.StoreLookup;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Product
{
  public class ProductSearchViewModel : ViewModelBase, IHaveStore
  {
    /// <summary>
    /// Services are held lazily and resolved on first use through the matching properties below.
    /// </summary>
    private readonly Lazy<IProductService> _productService;
    private readonly Lazy<IPageDialogService> _pageDialogService;
    private readonly Lazy<IOrderService> _orderService;
    private readonly Lazy<IMobileDialogService> _mobileDialogService;
    private readonly Lazy<Func<StoreProductSummaryDTO, StoreProductSummaryViewModel>> _storeProductViewModelFactory;

    /// <summary>
    /// Category tree after GetProductCategoriesWithBack has inserted its "View All" entries; stays
    /// null until a category fetch succeeds.
    /// </summary>
    private List<ProductCategoryDTO> _allProductCategories;
    private CustomerStubDTO _fixedCustomer;
    private List<StoreProductSummaryViewModel> _results = new List<StoreProductSummaryViewModel>();
    private string _searchText;
    private string _searchPlaceholderText;
    private string _executingSearchText;
    private string _noResultsFoundMessage;
    private StoreStubDTO _store;
    /// <summary>
    /// -1 means no search state is shown, 0 means a search is running, and any other value is the
    /// server's result total; the back button binding reads this.
    /// </summary>
    private int _currentResultCount = -1;
    private List<ProductCategoryDTO> _selectedProductCategories;
    private ProductCategoryDTO _selectedProductCategory;
    private bool _shouldDisplayBackButton;

    public IProductService ProductService => _productService.Value;
    public IPageDialogService DialogService => _pageDialogService.Value;
    public IOrderService OrderService => _orderService.Value;

    public IMobileDialogService MobileDialogService => _mobileDialogService.Value;

    public Func<StoreProductSummaryDTO, StoreProductSummaryViewModel> StoreProductViewModelFactory =>
      _storeProductViewModelFactory.Value;

    public CustomerStubDTO FixedCustomer
    {
      get => _fixedCustomer;
      set => RaiseAndSetIfChanged(ref _fixedCustomer, value);
    }

    public string FixedCategoryIdentifier { get; set; }

    public string SearchText
    {
      get => _searchText;
      set => RaiseAndSetIfChanged(ref _searchText, value);
    }

    public string SearchPlaceholderText
    {
      get => _searchPlaceholderText;
      set => RaiseAndSetIfChanged(ref _searchPlaceholderText, value);
    }

    public string ExecutingSearchText
    {
      get => _executingSearchText;
      set => RaiseAndSetIfChanged(ref _executingSearchText, value);
    }

    public List<StoreProductSummaryViewModel> Results
    {
      get => _results;
      set => RaiseAndSetIfChanged(ref _results, value);
    }

    /// <summary>
    /// Unlike the other setters, this one raises PropertyChanged on every assignment, even when the
    /// value is unchanged.
    /// </summary>
    public int CurrentResultCount
    {
      get => _currentResultCount;
      set
      {
        _currentResultCount = value;
        RaisePropertyChanged();
      }
    }

    public string NoResultsFoundMessage
    {
      get => _noResultsFoundMessage;
      set => RaiseAndSetIfChanged(ref _noResultsFoundMessage, value);
    }


    public StoreStubDTO Store
    {
      get => _store;
      set => RaiseAndSetIfChanged(ref _store, value);
    }

    public List<ProductCategoryDTO> SelectedProductCategories
    {
      get => _selectedProductCategories;
      set => RaiseAndSetIfChanged(ref _selectedProductCategories, value);
    }

    public ProductCategoryDTO SelectedProductCategory
    {
      get => _selectedProductCategory;
      set => RaiseAndSetIfChanged(ref _selectedProductCategory, value);
    }

    public bool ShouldDisplayBackButton
    {
      get => _shouldDisplayBackButton;
      set => RaiseAndSetIfChanged(ref _shouldDisplayBackButton, value);
    }
    /// <summary>
    /// A "View All" entry carries its parent's slug, so the name check is what tells the fixed root
    /// apart from its own "View All" child. Example: fixed "health" with selected "Health" is true,
    /// but selected "View All" with slug "health" is false.
    /// </summary>
    public bool IsRootOfFixedCategoryStack => FixedCategoryIdentifier != null &&
                                              SelectedProductCategory?.CategorySlug ==
                                              FixedCategoryIdentifier &&
                                              SelectedProductCategory?.CategoryName != "View All";

    public ReactiveCommand<string, List<StoreProductSummaryDTO>> SearchProductsCommand { get; set; }
    public ReactiveCommand<StoreProductSummaryViewModel, Unit> ShowProductDetailCommand { get; set; }
    public ReactiveCommand<StoreProductSummaryViewModel, Unit> AddButtonTappedCommand { get; set; }
    public ReactiveCommand<Unit, Unit> ChangeSortCommand { get; set; }
    public ReactiveCommand<Unit, Unit> ChangeStoreCommand { get; set; }
    public ReactiveCommand<Unit, Unit> SelectPreviousProductCategoryCommand { get; set; }
    public ReactiveCommand<ProductCategoryDTO, Unit> SelectProductCategoryCommand { get; set; }

    public ICommand ClearSearchTextCommand { get; set; }

    /// <summary>
    /// Both stay null for the server's default order; ChangeSort sets them together.
    /// </summary>
    public string SortBy { get; set; }
    public string SortDirection { get; set; }

    /// <summary>
    /// Holds the earlier selections, so the top is the parent of SelectedProductCategory.
    /// SelectProductCategory pushes, SelectPreviousProductCategory pops, and
    /// ResetProductCategoryStack clears it.
    /// </summary>
    private Stack<ProductCategoryDTO> ProductCategoryStack { get; } = new Stack<ProductCategoryDTO>();

    /// <summary>
    /// Picks which detail page route ShowProductDetail navigates to.
    /// </summary>
    public bool IsInsideTabbedPage { get; set; } = true;

    public ProductSearchViewModel(
      Lazy<ILogger> loggerFactory,
      Lazy<INavigationService> navigationServiceFactory,
      Lazy<IProductService> productService,
      Lazy<Func<StoreProductSummaryDTO, StoreProductSummaryViewModel>> storeProductViewModelFactory,
      Lazy<IPageDialogService> pageDialogService,
      Lazy<IOrderService> orderService,
      Lazy<IMobileDialogService> mobileDialogService) : base(
      loggerFactory,
      navigationServiceFactory)
    {
      _productService = productService;
      _storeProductViewModelFactory = storeProductViewModelFactory;
      _pageDialogService = pageDialogService;
      _orderService = orderService;
      _mobileDialogService = mobileDialogService;

      SearchProductsCommand = CreateCommand<string, List<StoreProductSummaryDTO>>(DoProductSearch);
      ShowProductDetailCommand =
        CreateCommand<StoreProductSummaryViewModel>(ShowProductDetail);
      AddButtonTappedCommand =
        CreateCommand<StoreProductSummaryViewModel>(AddButtonTapped);
      ChangeSortCommand = CreateCommand(ChangeSort);
      ChangeStoreCommand = CreateCommand(ChangeStore);
      ClearSearchTextCommand = new Command(ClearSearchText);
      SelectPreviousProductCategoryCommand = CreateCommand(SelectPreviousProductCategory);
      SelectProductCategoryCommand = CreateCommand<ProductCategoryDTO>(SelectProductCategory);

      // Fires when SearchText or Store changes but passes on only the text, and skips text equal
      // to the selected category's name. The 0.25 s throttle collapses bursts of typing into one
      // search. Switch drops an earlier search's results once a newer one starts, so stale results
      // never overwrite fresh ones. SynchronizationContext.Current is captured when the
      // constructor runs.
      this.WhenAnyValue(
          x => x.SearchText,
          x => x.Store,
          (x, _) => x)
        .Where(x => x != SelectedProductCategory?.CategoryName)
        .Throttle(TimeSpan.FromSeconds(.25))
        .ObserveOn(SynchronizationContext.Current)
        .Select(x => SearchProductsCommand.Execute(x))
        .Switch()
        .ObserveOn(SynchronizationContext.Current)
        .Subscribe(x => MergeResults(x));

      // The back button shows while any search state is active (count >= 0) or a category is
      // selected, except at the root of a fixed category. Example: fixed "health" is selected and
      // the count is -1, so it is hidden; typing a search moves the count to 0 and shows it.
      this.WhenAnyValue(x => x.SelectedProductCategory, x => x.CurrentResultCount,
          (maybeCategory, results) => CurrentResultCount >= 0 ||
                                      maybeCategory != null &&
                                      (FixedCategoryIdentifier == null ||
                                       !IsRootOfFixedCategoryStack))
        .Subscribe(x => ShouldDisplayBackButton = x)
        .DisposeWith(Disposables);

      // DistinctUntilChanged on StoreId means a new store object for the same store does not
      // refetch categories. The initial value also triggers UpdateStore straight away.
      this.WhenAnyValue(x => x.OrderService.CurrentOrder.Store)
        .DistinctUntilChanged(x => x?.StoreId)
        .ObserveOn(SynchronizationContext.Current)
        .Subscribe(UpdateStore)
        .DisposeWith(Disposables);
    }


    /// <summary>
    /// Prism's GetValue yields null when a key is absent, which leaves the screen unfixed. The
    /// fixed category takes effect the next time ResetProductCategoryStack runs.
    /// </summary>
    public override async Task InitializeAsync(INavigationParameters parameters)
    {
      await base.InitializeAsync(parameters);

      FixedCategoryIdentifier = parameters.GetValue<string>("FixedCategoryIdentifier");
      FixedCustomer = parameters.GetValue<CustomerStubDTO>("FixedCustomer");
    }

    private void ClearSearchText()
    {
      SearchText = string.Empty;
    }

    private async Task ChangeStore(CancellationToken arg)
    {
      await NavigationService.NavigateAsync("BaseNavigationPage/SelectStorePage", null, useModalNavigation: true);
    }

    /// <summary>
    /// A "Store" parameter asks for a store change, with a possible confirmation; otherwise the
    /// user is prompted only if no store is set. Neither task is awaited, so navigation carries on
    /// while they run.
    /// </summary>
    public override void OnNavigatedTo(INavigationParameters parameters)
    {
      base.OnNavigatedTo(parameters);

      if (parameters != null && parameters.ContainsKey("Store"))
        SetStoreTo(parameters.GetValue<StoreStubDTO>("Store"));
      else
        EnsureStoreSet();

      // Setting SearchText feeds the throttled pipeline, so a passed-in search runs automatically.
      if (parameters != null && parameters.ContainsKey("SearchText"))
      {
        SearchText = parameters.GetValue<string>("SearchText");
      }
    }

    /// <summary>
    /// Store is not assigned here; it follows the order's store through the constructor's
    /// subscription. The change goes ahead with no alert, or only after the user picks "Change".
    /// </summary>
    private async Task SetStoreTo(IStoreStub store)
    {
      var outcome = await OrderService.GetWarningForChangeStore(store, OrderService.CurrentOrder);
      var shouldChangeStore = !outcome.ShowAlert || await MobileDialogService.DisplayNativeAlertAsync(outcome.Title, outcome.Message, "Change", "Cancel");
      if (shouldChangeStore)
      {
        var result = await OrderService.ChangeStore(store);
        Logger.Information("{@Outcome}", result);
      }
    }

    /// <summary>
    /// Refreshes the no-results text so it shows the new store's phone, then reloads categories in
    /// the background.
    /// </summary>
    private void UpdateStore(StoreStubDTO store)
    {
      Store = store;
      ResetNoResultsFoundMessage();
      FetchProductCategories().FireAndForgetSafeAsync();
    }

    /// <summary>
    /// With no current store, the alert must be dismissed before the store picker opens modally.
    /// </summary>
    public async Task EnsureStoreSet()
    {
      if (OrderService.CurrentStore == null)
      {
        await MobileDialogService.DisplayNativeAlertAsync("Select Store",
          "Our pharmacies are independently owned businesses. Please select your local store to start shopping.",
          "Ok");

        await ChangeStore(default);
      }
    }

    /// <summary>
    /// Categories are requested for the current order's store. Bound properties are reset on the
    /// main thread because this may resume elsewhere. A failure is only logged, leaving the earlier
    /// categories in place.
    /// </summary>
    private async Task FetchProductCategories()
    {
      try
      {
        var categories = await ProductService.GetProductCategoryList(new GetProductCategoryListRequestDTO
        {
          StoreId = OrderService.CurrentOrder.Store?.StoreId,
          Parameters = new GetProductCategoryListRequestParameters
          {
            StoreId = OrderService.CurrentOrder.Store?.StoreId
          }
        });
        _allProductCategories = GetProductCategoriesWithBack(categories.Results, "");
        await Device.InvokeOnMainThreadAsync(ResetProductCategoryStack);
      }
      catch (Exception ex)
      {
        Logger.Error(ex, "No product categories feels bad");
      }
    }

    /// <summary>
    /// Returns to the top level with no search state. If the fixed slug matches a top-level
    /// category, that category is selected at once. The stack is empty at that point, so nothing is
    /// pushed and it becomes the root.
    /// </summary>
    private void ResetProductCategoryStack()
    {
      SelectedProductCategory = null;
      SelectedProductCategories = _allProductCategories;
      Results = new List<StoreProductSummaryViewModel>();
      CurrentResultCount = -1;
      ProductCategoryStack.Clear();
      SearchPlaceholderText = "Search for products and brands";

      if (FixedCategoryIdentifier != null)
      {
        var fixedCategory = _allProductCategories?.FirstOrDefault(x => x.CategorySlug == FixedCategoryIdentifier);
        if (fixedCategory != null)
        {
          SelectProductCategory(fixedCategory, default).FireAndForgetSafeAsync();
        }
      }
    }

    /// <summary>
    /// Adds a leading "View All" entry to nested category lists and mutates the passed DTOs'
    /// children in place. A top-level call (empty parentSlug) keeps its list and recurses into each
    /// child list with that child's slug. A nested list with no "View All" gets one holding the
    /// parent slug and is not recursed further. Example: Health("health") with [Vitamins, Pain]
    /// becomes [View All("health"), Vitamins, Pain].
    /// </summary>
    internal static List<ProductCategoryDTO> GetProductCategoriesWithBack(ICollection<ProductCategoryDTO> categories,
      string parentSlug)
    {
      if (string.IsNullOrEmpty(parentSlug) || categories == null || !categories.Any() || categories?.FirstOrDefault(c => c.CategoryName == "View All") != null)
      {
        return categories.Select(categoryDTO =>
        {
          if (categoryDTO.CategoryChildren?.Any() == true)
          {
            categoryDTO.CategoryChildren = GetProductCategoriesWithBack(categoryDTO.CategoryChildren, categoryDTO.CategorySlug);
          }

          return categoryDTO;
        }).ToList();
      }
      else
      {
        var list = new List<ProductCategoryDTO>(categories);
        list.Insert(0, new ProductCategoryDTO()
        {
          CategoryChildren = null,
          CategoryIcon = null,
          CategoryName = "View All",
          CategorySlug = parentSlug
        });
        return list;
      }
    }

    /// <summary>
    /// Example with a fixed root: the stack holds [root] after choosing a child, so the count is 1
    /// and not above 1. Going back clears the text and resets, which re-selects the root. Without a
    /// fixed category, any non-empty stack pops.
    /// </summary>
    private async Task SelectPreviousProductCategory(CancellationToken arg)
    {
      try
      {
        //Stack starts with the fixed category
        if (FixedCategoryIdentifier == null ? ProductCategoryStack.Count > 0 : ProductCategoryStack.Count > 1)
        {
          // The popped parent becomes current again, with its children as the list to choose from.
          SelectedProductCategory = ProductCategoryStack.Pop();
          SelectedProductCategories = SelectedProductCategory?.CategoryChildren?.ToList();
          SearchPlaceholderText = $"Search in {SelectedProductCategory?.CategoryName}";
          if (!string.IsNullOrEmpty(SearchText))
          {
            var results = await SearchProductsCommand.Execute(SearchText);
            MergeResults(results);
          }
          else
          {
            // With no text, only the count returns to -1; Results is left as it was.
            CurrentResultCount = -1;
          }
        }
        else
        {
          ClearSearchText();
          ResetProductCategoryStack();
        }
      }
      catch (Exception)
      {
        // Any failure while going back falls back to the top-level state.
        ResetProductCategoryStack();
      }
    }

    /// <summary>
    /// Pushes the current selection so going back can return to it. A category with children only
    /// shows them. A leaf (no children) searches at once with the current text inside that
    /// category; empty text means browsing the category.
    /// </summary>
    private async Task SelectProductCategory(ProductCategoryDTO categoryToSelect, CancellationToken arg)
    {
      if (SelectedProductCategory != null)
      {
        ProductCategoryStack.Push(SelectedProductCategory);
      }

      SelectedProductCategory = categoryToSelect;
      SelectedProductCategories = categoryToSelect.CategoryChildren?.ToList();
      SearchPlaceholderText = $"Search in {SelectedProductCategory.CategoryName}";

      if (SelectedProductCategories?.Any() != true)
      {
        var results = await SearchProductsCommand.Execute(SearchText);
        MergeResults(results);
      }
    }

    private void ResetNoResultsFoundMessage()
    {
      // The store's phone is included only when a store is known; the space after it keeps the
      // sentence spaced when it is absent.
      var messageToInsertForStore = Store == null ? "" : $"on {Store.Phone} ";
      NoResultsFoundMessage = $"Sorry you could not find your preferred item. Please note we are working on adding new items everyday. If you wish to order a product, but can't find it online, please contact us {messageToInsertForStore}and we will do our best to assist you.\r\n\r\n";
    }



    /// <summary>
    /// Empty text with no category, or at a fixed root, ends the search with an empty list and
    /// count -1. Empty text inside any other category browses it and shows the category name as the
    /// executing text. Errors replace the message, set -1 and return an empty list, so MergeResults
    /// clears the rows.
    /// </summary>
    private async Task<List<StoreProductSummaryDTO>> DoProductSearch(string query, CancellationToken canceller)
    {
      ResetNoResultsFoundMessage();

      if (string.IsNullOrWhiteSpace(query))
      {
        var hasCategory = SelectedProductCategory != null;
        if (!hasCategory || IsRootOfFixedCategoryStack)
        {
          CurrentResultCount = -1;
          ExecutingSearchText = "";
          return new List<StoreProductSummaryDTO>();
        }
      }

      try
      {
        //We need to reset this before we call into the product search so that the subscribed commands that these
        //two values can subscribe to in the view in order to react appropriately
        ExecutingSearchText = string.IsNullOrWhiteSpace(query) ? SelectedProductCategory?.CategoryName : query;
        CurrentResultCount = 0;

        var products = await ProductService.GetProductList(new GetProductListRequestDTO
        {
          StoreId = OrderService.CurrentOrder.Store?.StoreId,
          Parameters = new GetProductListRequestParameters
          {
            StoreId = OrderService.CurrentOrder.Store?.StoreId,
            Query = query,
            Categories = GetCategories(),
            SortBy = SortBy,
            SortDirection = SortDirection
          }
        });

        // The server's total can be larger than the number of rows returned.
        CurrentResultCount = products.Meta.ResultsTotal;

        return products.Results;
      }
      catch (Exception ex)
      {
        Logger.Error(ex, "No products feels bad");
        NoResultsFoundMessage = "We are having some trouble with this search at the moment. Please try again soon.\r\n\r\n";
        CurrentResultCount = -1;
        return new List<StoreProductSummaryDTO>();
      }
    }

    /// <summary>
    /// Null sends no category filter. Otherwise the set holds the selected slug plus its parent's.
    /// Example: Health &gt; Vitamins gives {"health", "vitamins"}. For "View All" both slugs are
    /// the parent's, and the HashSet keeps one.
    /// </summary>
    private HashSet<string> GetCategories()
    {
      if (SelectedProductCategory == null)
        return null;

      var result = new HashSet<string>();

      if (ProductCategoryStack.Any())
        result.Add(ProductCategoryStack.Peek().CategorySlug);

      result.Add(SelectedProductCategory.CategorySlug);

      return result;
    }

    private async Task ChangeSort(CancellationToken canceller)
    {
      // Builds five choices: default first, then name asc/desc and price asc/desc.
      var directions = new[] { "asc", "desc" };
      var defaultSort = (property: "default", direction: "default");
      var fields = new[] { "name", "price" }.SelectMany(p => directions.Select(d => (property: p, direction: d))).ToList();
      fields.Insert(0, defaultSort);

      var (property, direction) = await DialogService.Choose("Sort by", fields, tuple =>
        tuple == defaultSort ? "Default" : TitleForTuple(tuple.property, tuple.direction));

      // A (null, null) choice ends with no change to the sort or the results.
      if (property == null && direction == null)
        return;

      // Tuple equality compares element by element, so choosing default resets both values to null
      // for the server's default order.
      SortBy = (property, direction) == defaultSort ? null : property;
      SortDirection = (property, direction) == defaultSort ? null : direction;

      // Calls the search directly rather than through the command, so it skips the throttle and
      // Switch of the typing pipeline.
      var products = await DoProductSearch(SearchText, canceller);

      MergeResults(products);
    }

    /// <summary>
    /// The header title falls back to a generic label when no category is selected.
    /// </summary>
    private async Task ShowProductDetail(StoreProductSummaryViewModel product, CancellationToken canceller)
    {
      var parameters = new NavigationParameters();
      parameters.Add("ProductId", product.Product.ProductId);
      parameters.Add("StoreId", product.Product.StoreId);
      parameters.Add("FixedCustomer", FixedCustomer);
      parameters.Add("Extensions", product.Product.Extensions);

      await NavigationService.NavigateAsync(
        IsInsideTabbedPage? "ProductDetailPage" : "ProductDetailPageOutsideOfTabbedPage",
        parameters.WithHeaderRequest(new HeaderRequest(SelrefenDetailPageHeaderStyle.Compact,
          SelectedProductCategory == null? "Product Information": SelectedProductCategory.CategoryName)));
    }

    private async Task<Unit> AddButtonTapped(StoreProductSummaryViewModel suggestion, CancellationToken canceller)
    {
      // Unavailable products ignore the tap.
      if (suggestion.Product.Action == "unavailable")
        return default;

      if (suggestion.OrderState.Status == ItemInOrderStatus.NotInOrder)
      {
        // First tap adds one unit, tagged with any sponsor details in the product's extensions.
        await OrderService.SetEcomItemQuantity(suggestion, new SponsorTags(suggestion.Product.Extensions?.SponsorAdId, suggestion.Product.Extensions?.SponsorPageLocation, suggestion.Product.Extensions?.SponsorPageViewId), 1);
        return default;
      }

      async Task DismissOption()
      {
        // Removal sets the quantity to 0 and sends no sponsor tags.
        await OrderService.SetEcomItemQuantity(suggestion, null, 0);
      }

      async Task UpdateOption()
      {
        var result = await DialogService.DisplayPromptAsync(
          "Update quantity",
          $"Enter the quantity of this product for your cart{(suggestion.Product.MaxPurchaseQuantity.HasValue ? $" (max: {suggestion.Product.MaxPurchaseQuantity.Value})" : "")}",
          "Update",
          "Cancel",
          null,
          -1,
          KeyboardType.Numeric,
          $"{suggestion.OrderState.Quantity}");

        // Blank or non-numeric input leaves the quantity unchanged. The prompt's max hint is not
        // enforced here.
        if (!string.IsNullOrWhiteSpace(result) && int.TryParse(result, out var newQty))
        {
          await OrderService.SetEcomItemQuantity(suggestion, new SponsorTags(suggestion.Product.Extensions?.SponsorAdId, suggestion.Product.Extensions?.SponsorPageLocation, suggestion.Product.Extensions?.SponsorPageViewId), newQty);
          Logger.Information("Update Qty");
        }
      }

      var tuple = await DialogService.Choose("What would you like to do?", new[]
      {
        ("Remove from order", (Func<Task>)DismissOption),
        ("Update quantity", (Func<Task>)UpdateOption),
      }, t => t.Item1);

      // An empty choice label means the dialog was dismissed, so neither action runs.
      if (!string.IsNullOrWhiteSpace(tuple.Item1))
        await tuple.Item2();

      return default;
    }

    /// <summary>
    /// Matches rows to products by ProductId. New products get a view model from the factory,
    /// missing ones are removed, and matches get their Product swapped so existing view models are
    /// kept. Because matches now hold the new DTO objects, IndexOf finds each one in products, and
    /// the sort follows the server's order. Assigning a new list raises the change that redraws the
    /// bound view.
    /// </summary>
    private void MergeResults(List<StoreProductSummaryDTO> products)
    {
      Results.Diff(products, vm => vm.Product.ProductId, p => p.ProductId)
        .Apply(
          Results,
          (ms, p) => Results.Add(StoreProductViewModelFactory(p)),
          (ms, m) => Results.Remove(m),
          (ms, old, nu) => old.Product = nu);

      Results = Results.OrderBy(x => products.IndexOf(x.Product)).ToList();
    }

    /// <summary>
    /// Name and price have fixed ascending and descending labels. Any other pair is shown as both
    /// parts in title case joined by " - ".
    /// </summary>
    private string TitleForTuple(string property, string direction)
    {
      return property switch
      {
        "name" => direction switch
        {
          "asc" => "Name - A-Z",
          "desc" => "Name - Z-A",
          _ => property.Humanize(LetterCasing.Title) + " - " + direction.Humanize(LetterCasing.Title)
        },
        "price" => direction switch
        {
          "asc" => "Price - Low to High",
          "desc" => "Price - High to Low",
          _ => property.Humanize(LetterCasing.Title) + " - " + direction.Humanize(LetterCasing.Title)
        },
        _ => property.Humanize(LetterCasing.Title) + " - " + direction.Humanize(LetterCasing.Title)
      };
    }
  }
}
