// Handlers of the shop side: store look-up, the product catalogue (IProductApi and the shop's
// /v2 routes), and orders: the cart, checkout, submission and history (IShoppingApi, IOrderApi).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using BraraRen.DTO.Order;
using BraraRen.DTO.Payment;
using BraraRen.DTO.Product;
using BraraRen.DTO.StoreLookup;
using CustomerApi.Shared.DTO.Prescriptions;
using Microsoft.AspNetCore.Http;
using ShoppingApi.Shared.DTO.DeliveryOptions;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.DTO.Product;
using CustomerPurchaseSummaryDTO = BraraRen.DTO.Order.CustomerPurchaseSummaryDTO;

namespace BraraRen.Backend.Api;

public sealed class StoreLookupApi(State state)
{
    public GetSuburbsResponseDTO GetSuburbs(GetSuburbsRequestDTO request, Caller caller)
    {
        var q = (request.SuburbOrPostcode ?? "").Trim();
        return new GetSuburbsResponseDTO
        {
            Query = q,
            Results = q.Length == 0 ? new() : state.Seed.Suburbs.Where(s => s.Name.StartsWith(q, StringComparison.OrdinalIgnoreCase) || s.Postcode.StartsWith(q)).ToList(),
        };
    }

    /// <summary>Stores within the range of the point (all when no range), nearest first; Flags "ecommerce" keeps online shops only.</summary>
    public GetStoresResponseDTO GetStores(GetStoresRequestDTO request, Caller caller) => new()
    {
        Query = request,
        Results = state.Seed.Stores
            .Select(s => (Store: s, Km: Geo.Km(request.Lat, request.Lng, s.Lat, s.Lng)))
            .Where(x => request.RangeInKilometres <= 0 || x.Km <= request.RangeInKilometres)
            .Where(x => request.Flags?.Contains("ecommerce", StringComparison.OrdinalIgnoreCase) != true || x.Store.Traits?.Ecommerce == true)
            .OrderBy(x => x.Km)
            .Select(x => Stores.With(x.Store, (int)Math.Ceiling(x.Km))).ToList(),
    };

    public GetStoreResponseDTO GetStore(GetStoreRequestDTO request, Caller caller) => new() { StoreId = request.StoreId, Store = state.StoreOrThrow(request.StoreId) };
}

public static class Geo
{
    public static double Km(double lat1, double lng1, double lat2, double lng2)
    {
        double R(double d) => d * Math.PI / 180;
        var a = Math.Pow(Math.Sin(R(lat2 - lat1) / 2), 2) + Math.Cos(R(lat1)) * Math.Cos(R(lat2)) * Math.Pow(Math.Sin(R(lng2 - lng1) / 2), 2);
        return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }
}

public static class Stores
{
    public static StoreStubDTO With(StoreStubDTO s, int distance)
    {
        var copy = JsonSerializer.Deserialize<StoreStubDTO>(JsonSerializer.Serialize(s, Wire.Json), Wire.Json);
        copy.Distance = distance;
        return copy;
    }
}

/// <summary>The catalogue of the seed, priced and stocked per store.</summary>
public sealed class Catalogue(State state)
{
    public static string Slug(string s) => new string((s ?? "").ToLowerInvariant().Select(ch => char.IsLetterOrDigit(ch) ? ch : '-').ToArray()).Trim('-');

    public IEnumerable<CategorySeed> AllCategories() => state.Seed.Categories.SelectMany(c => c.Children.Prepend(c));

    private static ProductCategoryDTO Category(CategorySeed c, bool children) => new()
    {
        CategoryName = c.Name, CategorySlug = c.Slug, CategoryIcon = c.Icon,
        CategoryChildren = children ? c.Children.Select(x => Category(x, true)).ToList() : null,
    };

    public List<ProductCategoryDTO> Categories() => state.Seed.Categories.Select(c => Category(c, true)).ToList();

    public ProductSeed Find(string code) => code == null ? null : state.Seed.Products.FirstOrDefault(p => p.Id == code || p.Sku == code || p.NdssCode == code);

    public bool AvailableAt(ProductSeed p, string storeId) => storeId == null || (state.Store(storeId)?.Traits?.Ecommerce == true && !p.UnavailableAt.Contains(storeId));

    public StoreProductDetailsDTO Product(ProductSeed p, string storeId)
    {
        var available = AvailableAt(p, storeId);
        var categories = AllCategories().Where(c => p.Categories.Contains(c.Slug)).Select(c => Category(c, false)).ToHashSet();
        var product = new StoreProductDetailsDTO
        {
            ProductId = p.Id, Sku = p.Sku, Name = p.Name, Slug = Slug(p.Name), Brand = new ProductBrandDTO { BrandName = p.Brand, BrandSlug = Slug(p.Brand) },
            Categories = categories, Images = p.Image == null ? new() : new Dictionary<string, string> { ["f_2d"] = p.Image },
            Extensions = new ProductSummaryExtensionsDTO { IsTaxable = true, IsNdssProduct = p.NdssCode != null, NdssProductCode = p.NdssCode, IsPharmacistOnly = p.PharmacistOnly },
            MaxPurchaseQuantity = p.MaxQuantity, MinPurchaseQuantity = 1,
            Rating = p.Reviews.Count == 0 ? null : Math.Round((decimal)p.Reviews.Average(r => r.Rating), 1),
            RatingDistribution = p.Reviews.Count == 0 ? null : p.Reviews.GroupBy(r => r.Rating).ToDictionary(g => g.Key, g => g.Count()),
            Price = p.Price, PriceOnSale = p.SalePrice, StoreId = storeId, StoreProductId = storeId == null ? null : $"{storeId}:{p.Id}",
            Availability = available ? "available" : "unavailable",
            AvailabilityDescription = available ? "In stock" : "Not available at this store",
            Action = storeId == null ? "show_store_selector" : available ? "add_to_order" : "unavailable",
        };
        if (p.Description != null) product.Details.Add(new ProductDetailsContentDTO { ContentLabel = "Description", Content = p.Description });
        return product;
    }

    /// <summary>Filters, sorts and pages as the request's parameters say.</summary>
    public (List<StoreProductSummaryDTO> Page, int Total) List(GetProductListRequestParameters q, string storeId)
    {
        q ??= new GetProductListRequestParameters();
        // Each category asked for (the app sends the one open and its parent) must hold the product, itself or in a subcategory.
        var wanted = q.Categories?.Select(slug => AllCategories().Where(c => c.Slug == slug).SelectMany(c => c.Children.Prepend(c)).Select(c => c.Slug).ToHashSet()).ToList();
        var products = state.Seed.Products.Where(p =>
            (string.IsNullOrWhiteSpace(q.Query) || p.Name.Contains(q.Query.Trim(), StringComparison.OrdinalIgnoreCase) || p.Brand?.Contains(q.Query.Trim(), StringComparison.OrdinalIgnoreCase) == true)
            && (wanted == null || wanted.All(w => p.Categories.Any(w.Contains)))
            && (q.Brands == null || q.Brands.Count == 0 || q.Brands.Contains(Slug(p.Brand)))
            && (q.Sku == null || p.Sku == q.Sku)
            && (q.OnSale != true || p.SalePrice < p.Price)
            && (q.Availability == null || (q.Availability == "available") == AvailableAt(p, storeId)))
            .Select(p => (StoreProductSummaryDTO)Product(p, storeId)).ToList();
        var desc = q.SortDirection == "desc";
        products = (q.SortBy == "price"
            ? (desc ? products.OrderByDescending(p => p.PriceOnSale ?? p.Price) : products.OrderBy(p => p.PriceOnSale ?? p.Price))
            : (desc ? products.OrderByDescending(p => p.Name) : products.OrderBy(p => p.Name))).ToList();
        var size = (int)(q.PageSize == 0 ? 100 : q.PageSize);
        return (products.Skip((int)Math.Max(0, (long)q.Page - 1) * size).Take(size).ToList(), products.Count);
    }

    public List<ProductReviewDTO> Reviews(GetProductReviewListRequestParameters q, out int total)
    {
        var reviews = Find(q.ProductSku)?.Reviews ?? new();
        total = reviews.Count;
        var sorted = q.SortBy == "rating"
            ? (q.SortDirection == "asc" ? reviews.OrderBy(r => r.Rating) : reviews.OrderByDescending(r => r.Rating))
            : (q.SortDirection == "asc" ? reviews.OrderBy(r => r.Date) : reviews.OrderByDescending(r => r.Date));
        var size = q.PageSize <= 0 ? 100 : q.PageSize;
        return sorted.Skip(Math.Max(0, q.Page - 1) * size).Take(size)
            .Select(r => new ProductReviewDTO { ReviewAuthor = r.Author, ReviewRating = r.Rating, ReviewTitle = r.Title, ReviewText = r.Text }).ToList();
    }

    /// <summary>Products sharing a category with the given ones (else those on sale), not already among them.</summary>
    public ProductSuggestionsDTO Suggestions(IEnumerable<string> productIds, string storeId, string kind)
    {
        var given = (productIds ?? Enumerable.Empty<string>()).Select(Find).Where(p => p != null).ToList();
        var categories = given.SelectMany(p => p.Categories).ToHashSet();
        var products = state.Seed.Products.Where(p => !given.Contains(p) && AvailableAt(p, storeId)
            && (categories.Count > 0 ? p.Categories.Any(categories.Contains) : p.SalePrice < p.Price)).Take(6);
        return new ProductSuggestionsDTO
        {
            SuggestionKind = kind ?? "checkout", SuggestionName = categories.Count > 0 ? "You might also like" : "On sale now",
            PreferredProductStyle = "vertical", PreferredResultsStyle = "carousel",
            Products = products.Select(p => (StoreProductSummaryDTO)Product(p, storeId)).ToHashSet(),
        };
    }
}

public sealed class ProductApi(Catalogue catalogue)
{
    public GetProductListResponseDTO GetProductList(GetProductListRequestDTO request, Customer c)
    {
        var (page, total) = catalogue.List(request.Parameters, request.StoreId ?? request.Parameters?.StoreId);
        return new GetProductListResponseDTO { Results = page, Meta = new GetProductListResponseMeta { Parameters = request.Parameters, ResultsCount = page.Count, ResultsTotal = total } };
    }

    public GetProductDetailResponseDTO GetProductDetail(GetProductDetailRequestDTO request, Customer c)
    {
        var p = catalogue.Find(request.ProductId) ?? catalogue.Find(request.ProductSku) ?? throw new ApiError(404, "No such product");
        return new GetProductDetailResponseDTO { StoreId = request.StoreId, ProductId = p.Id, Product = catalogue.Product(p, request.StoreId) };
    }

    public GetProductCategoryListResponseDTO GetProductCategoryList(GetProductCategoryListRequestDTO request, Customer c)
    {
        var results = catalogue.Categories();
        return new GetProductCategoryListResponseDTO { Results = results, Meta = new GetProductCategoryListResponseMeta { Parameters = request.Parameters, ResultsCount = results.Count, ResultsTotal = results.Count } };
    }

    public GetProductReviewListResponseDTO GetProductReviewList(GetProductReviewListRequestDTO request, Customer c)
    {
        var results = catalogue.Reviews(request.Parameters, out var total);
        return new GetProductReviewListResponseDTO { Results = results, Meta = new GetProductReviewListResponseMeta { Parameters = request.Parameters, ResultsCount = results.Count, ResultsTotal = total } };
    }
}

/// <summary>
/// Orders of the shop. A cart is an order in status "draft", created by the first action that
/// names no order; actions change it; submission prices it, uses up the scripts' repeats, earns
/// rewards points and puts it in the customer's history.
/// </summary>
public sealed class Orders(State state, Catalogue catalogue)
{
    // Statuses as the app names them (its purchase history maps "new", "ready_to_release", "completed").
    public const string Draft = "draft", Submitted = "new", Ready = "ready_to_release", Completed = "completed";

    public Order Get(string orderId, string storeId, Caller caller)
    {
        if (orderId != null)
        {
            var existing = state.Orders.GetValueOrDefault(orderId) ?? throw new ApiError(404, $"No order {orderId}");
            if (existing.CustomerId != null && caller != null && existing.CustomerId != caller.Customer.Id) throw new ApiError(403, "Not your order");
            return existing;
        }
        var store = state.StoreOrThrow(storeId ?? caller?.Customer.PrimaryStoreId);
        var order = new Order
        {
            OrderId = state.NewId("ord"), StoreId = store.StoreId, CustomerId = caller?.Customer.Id, Status = Draft, Source = "app",
            OrderItems = new HashSet<OrderItem>(), CreatedAt = DateTimeOffset.UtcNow, DeliveryProvider = "none",
        };
        state.Orders[order.OrderId] = order;
        return order;
    }

    public PerformOrderActionResponse Perform(PerformOrderActionRequest request, Caller caller)
    {
        var order = Get(request.OrderId, request.StoreId, caller);
        T Data<T>() => request.Data is { } d ? d.Deserialize<T>(Wire.Json) : default;
        switch (request.Kind)
        {
            case "get_order": break;
            case "set_order_item_quantities": case "set_item_quantities": SetQuantities(order, Data<HashSet<SetOrderItemQuantityRequestData>>(), caller?.Customer); break;
            case "set_order_consignment": SetConsignment(order, Data<SetOrderConsignmentRequest>()); break;
            case "set_order_customer": order.CustomerId = Data<SetOrderCustomerRequest>()?.CustomerId ?? caller?.Customer.Id; break;
            case "set_order_delivery_provider": SetDelivery(order, Data<SetOrderDeliveryProviderRequest>()); break;
            case "set_order_payment_method": order.PaymentMethod = request.Data?.TryGetProperty("payment_method", out var pm) == true ? pm.GetString() : order.PaymentMethod; break;
            case "submit_order": Submit(order, Data<SubmitOrderRequest>() ?? new SubmitOrderRequest(), caller); break;
            default: return new PerformOrderActionResponse { Success = false, Error = new PerformOrderActionResponseError { Message = $"Unknown action {request.Kind}" }, OrderId = order.OrderId, StoreId = order.StoreId };
        }
        return Answer(order, request);
    }

    public PerformOrderActionResponse Answer(Order order, PerformOrderActionRequest request) => new()
    {
        Success = true, Order = order, OrderId = order.OrderId, StoreId = order.StoreId, Meta = new PerformOrderActionResponseMeta { Request = request },
    };

    private void Editable(Order order)
    {
        if (order.Status != Draft) throw new ApiError(409, "The order has been submitted");
    }

    /// <summary>Sets, adds or (quantity 0) removes items; shop products are priced from the catalogue of the order's store.</summary>
    public void SetQuantities(Order order, IEnumerable<SetOrderItemQuantityRequestData> items, Customer customer)
    {
        Editable(order);
        foreach (var i in items ?? Enumerable.Empty<SetOrderItemQuantityRequestData>())
        {
            var customerId = i.Extensions is { ValueKind: JsonValueKind.Object } e && e.TryGetProperty("customer_id", out var cid) ? cid.GetString() : null;
            var existing = order.OrderItems.FirstOrDefault(x => x.Source == i.Source && x.SourceIdentifier == i.SourceIdentifier && CustomerOf(x) == customerId);
            if (existing != null) order.OrderItems.Remove(existing);
            if (i.Quantity <= 0) continue;
            var item = new OrderItem { Source = i.Source, SourceIdentifier = i.SourceIdentifier, Quantity = i.Quantity, Name = i.Name, Kind = i.Source,
                PriceIncludingTax = i.PriceIncludingTax, PriceExcludingTax = i.PriceExcludingTax, Data = existing?.Data };
            if (i.Source is "ecommerce" or "ndss" && catalogue.Find(i.SourceIdentifier) is { } p)
            {
                if (!catalogue.AvailableAt(p, order.StoreId)) throw new ApiError(409, $"{p.Name} is not available at this store");
                var product = catalogue.Product(p, order.StoreId);
                var price = p.SalePrice < p.Price ? p.SalePrice.Value : p.Price;
                item = item with
                {
                    Name = p.Name, Quantity = p.MaxQuantity is { } max ? Math.Min(max, i.Quantity) : i.Quantity,
                    PriceIncludingTax = price, PriceExcludingTax = Math.Round(price - price / 11, 2),
                    Data = i.Source == "ndss"
                        ? JsonSerializer.SerializeToElement(new
                        {
                            customer_id = customerId,
                            customer_code = customer?.Everyone().FirstOrDefault(x => x.CustomerId == (customerId ?? customer.Id))?.NdssNumber,
                            customer_name = customer?.NameOf(customerId ?? customer.Id),
                            product = (StoreProductSummaryDTO)product,
                        })
                        : JsonSerializer.SerializeToElement(product),
                };
            }
            else if (i.Source is "ecommerce" or "ndss") throw new ApiError(404, $"No product {i.SourceIdentifier}");
            order.OrderItems.Add(item);
        }
    }

    private static string CustomerOf(OrderItem item) =>
        item.Data is { ValueKind: JsonValueKind.Object } d && d.TryGetProperty("customer_id", out var c) && c.ValueKind == JsonValueKind.String ? c.GetString() : null;

    private void SetConsignment(Order order, SetOrderConsignmentRequest r)
    {
        Editable(order);
        if (r?.Consignment == null) return;
        if (r.ConsignmentKind == "bill_to") order.BillTo = r.Consignment; else order.ShipTo = r.Consignment;
    }

    private void SetDelivery(Order order, SetOrderDeliveryProviderRequest r)
    {
        Editable(order);
        order.DeliveryProvider = r?.DeliveryProvider ?? "none";
        order.DeliveryProviderData = r?.DeliveryProviderData;
        order.DeliveryFee = Options(order, order.ShipTo?.Locality, order.ShipTo?.Postcode).DeliveryOptions.FirstOrDefault(o => o.Identifier == order.DeliveryProvider)?.Price;
    }

    private void Submit(Order order, SubmitOrderRequest r, Caller caller)
    {
        Editable(order);
        if (order.OrderItems.Count == 0) throw new ApiError(400, "The order is empty");
        order.CustomerId ??= r.CustomerId ?? caller?.Customer.Id;
        order.ShipTo = r.ShipTo ?? order.ShipTo;
        order.BillTo = r.BillTo ?? order.BillTo;
        if (r.DeliveryProvider != null) SetDelivery(order, new SetOrderDeliveryProviderRequest { DeliveryProvider = r.DeliveryProvider, DeliveryProviderData = r.DeliveryProviderData });
        if (order.DeliveryProvider is not (null or "none") && order.ShipTo?.Line1 == null) throw new ApiError(400, "A delivery address is required");
        order.PaymentMethod = r.PaymentMethod ?? order.PaymentMethod ?? "offline";
        if (order.PaymentMethod == "credit_card" && r.PaymentMethodData == null) throw new ApiError(400, "Card details are required");
        order.Status = Submitted;
        order.OrderNumber = (100000 + state.Orders.Values.Count(o => o.OrderNumber != null) + 1).ToString();
        var customer = state.Customers.FirstOrDefault(x => x.Id == order.CustomerId);
        if (customer == null) return;
        if (order.PaymentMethod == "credit_card") SaveCard(customer, order, r.PaymentMethodData.Value);
        foreach (var item in order.OrderItems.Where(i => i.Source is "paper_script" or "token_script"))
            if (customer.Scripts.FirstOrDefault(s => s.Id == item.SourceIdentifier) is { } script && script.Repeats > 0)
            {
                script.Repeats--;
                script.Supplied = Scripts.Today;
                if (script.Repeats == 0) script.State = KnownPrescriptionState.Supplied;
            }
        var total = Total(order);
        if (customer.LoyaltyVerified)
        {
            var burn = r.BurnLoyaltyPoints ? Math.Min(customer.Loyalty.Dollars, total) : 0;
            customer.Loyalty.Dollars -= burn;
            customer.Loyalty.Points += Math.Floor(total - burn);
            order.RewardsData = new RewardsDataDTO { CustomerRewardsNumber = customer.Loyalty.Number, BurnLoyaltyPoints = r.BurnLoyaltyPoints, LoyaltyMemberVerified = true,
                CurrentPointsBalance = customer.Loyalty.Points, CurrentDollarBalance = customer.Loyalty.Dollars, ProductItemsSum = total, ActualDollarRedeemed = burn };
        }
    }

    /// <summary>A new card the customer asked to keep (Persistent, no gateway token yet) becomes a saved card of the order's store.</summary>
    private void SaveCard(Customer customer, Order order, JsonElement card)
    {
        string Text(string name) => card.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        if (!(card.TryGetProperty("Persistent", out var keep) && keep.ValueKind == JsonValueKind.True) || Text("Token") != null) return;
        var digits = new string((Text("CardNumber") ?? "").Where(char.IsDigit).ToArray());
        if (digits.Length < 10) return;
        customer.PaymentMethods.Add(new CustomerPaymentMethodDTO
        {
            CustomerPaymentMethodId = state.NewId("pm"), PaymentGateway = state.Store(order.StoreId)?.PaymentGateway?.Kind ?? "stripe",
            PaymentGatewayIdentifier = $"pm_standin_{digits[^4..]}_{state.NewId("tok")}", Primary = customer.PaymentMethods.All(p => p.DisabledAt != null),
            // Kept as the saved cards are: the number masked but for its first six and last four digits, the expiry as MMYY.
            Data = new CustomerPaymentMethodDataDTO { CardExpiry = new string((Text("CardExpiry") ?? "").Where(char.IsDigit).ToArray()), CardHolder = Text("NameOnCard"),
                CardNumber = digits[..6] + new string('*', digits.Length - 10) + digits[^4..],
                StoreId = order.StoreId, StoreName = state.Store(order.StoreId)?.StoreName },
        });
    }

    public static decimal Total(Order o) => (o.OrderItemsTotalIncludingTax ?? 0) + (o.DeliveryFee ?? 0);

    public DeliveryFeesDTO Fees() => new()
    {
        StandardDeliveryFreeThreshold = state.Seed.Delivery.FreeThreshold, FastDelivery = state.Seed.Delivery.ExpressFee,
        StandardDeliveryByZone = new Dictionary<string, decimal?> { ["1"] = state.Seed.Delivery.StandardFee, ["2"] = state.Seed.Delivery.StandardFee + 5 },
    };

    /// <summary>Ways to deliver to the address (collection is no delivery option: the order says "none"): standard; express within range of the store (the suburb locates the address).</summary>
    public GetDeliveryOptionsResponseDTO Options(Order order, string suburb, string postcode)
    {
        var store = state.StoreOrThrow(order.StoreId);
        var d = state.Seed.Delivery;
        var items = order.OrderItemsTotalIncludingTax ?? 0;
        var place = state.Seed.Suburbs.FirstOrDefault(s => string.Equals(s.Name, suburb, StringComparison.OrdinalIgnoreCase) || s.Postcode == postcode);
        var km = place == null ? (double?)null : Geo.Km(place.Lat, place.Lng, store.Lat, store.Lng);
        var hasScripts = order.OrderItems.Any(i => i.Source.EndsWith("_script"));
        var options = new List<DeliveryOptionDTO>
        {
            new() { Identifier = "standard", Kind = "deliver", Title = "Standard delivery", Subtitle = "2-4 business days", FreeDeliveryThreshold = d.FreeThreshold,
                Price = items >= d.FreeThreshold ? 0 : d.StandardFee, Available = store.Traits?.EcommerceViaDeliver == true && place != null,
                UnavailableReason = store.Traits?.EcommerceViaDeliver != true ? "This store doesn't deliver" : place == null ? "We can't deliver to that address" : null },
            new() { Identifier = "express", Kind = "deliver", Title = "Express delivery", Subtitle = "Within 3 hours", Price = d.ExpressFee,
                Available = store.Traits?.EcommerceViaDeliver == true && km <= d.ExpressRangeKm && !hasScripts,
                UnavailableReason = hasScripts ? "Scripts can't go by express delivery" : km <= d.ExpressRangeKm ? null : "Too far from the store" },
        };
        return new GetDeliveryOptionsResponseDTO { DeliveryOptions = options };
    }

    public CustomerPurchaseSummaryDTO Purchase(Order o) => new()
    {
        PurchaseId = o.OrderId, OrderNumber = o.OrderNumber, PurchaseKind = KnownPurchaseKind.Online, PurchaseStatus = o.Status, PurchasedAt = o.CreatedAt,
        StoreId = o.StoreId, StoreName = state.Store(o.StoreId)?.StoreName, Total = Total(o), OrderSourceIdentifier = o.OrderId,
        // The history names a collected order "Pickup"; a delivery by its provider.
        DeliveryProvider = o.DeliveryProvider is null or "none" ? "Pickup" : o.DeliveryProvider,
    };
}

/// <summary>The shop's /v2 routes (no Authorization header: a signed-in caller is used when present).</summary>
public sealed class ShopApi(Catalogue catalogue, Orders orders)
{
    public PerformOrderActionResponse PerformOrderAction(PerformOrderActionRequest request, Caller caller) => orders.Perform(request, caller);

    private PerformOrderActionResponse Act(string kind, string orderId, string storeId, object data, Caller caller) =>
        orders.Perform(new PerformOrderActionRequest { Kind = kind, OrderId = orderId, StoreId = storeId, Data = data == null ? null : JsonSerializer.SerializeToElement(data, data.GetType(), Wire.Json) }, caller);

    public PerformOrderActionResponse GetOrder(GetOrderRequest r, Caller caller) => Act("get_order", r.OrderId, r.StoreId, null, caller);
    public PerformOrderActionResponse SetOrderConsignment(SetOrderConsignmentRequest r, Caller caller) => Act("set_order_consignment", r.OrderId, r.StoreId, r, caller);
    public PerformOrderActionResponse SetOrderCustomer(SetOrderCustomerRequest r, Caller caller) => Act("set_order_customer", r.OrderId, r.StoreId, r, caller);
    public PerformOrderActionResponse SetOrderDeliveryProvider(SetOrderDeliveryProviderRequest r, Caller caller) => Act("set_order_delivery_provider", r.OrderId, r.StoreId, r, caller);
    public PerformOrderActionResponse SetOrderItemQuantities(SetOrderItemQuantitiesRequest r, Caller caller) =>
        orders.Perform(new PerformOrderActionRequest { Kind = "set_order_item_quantities", OrderId = r.OrderId, StoreId = r.StoreId, Data = ((PerformOrderActionRequest)r).Data }, caller);
    public PerformOrderActionResponse SubmitOrder(SubmitOrderRequest r, Caller caller) => Act("submit_order", r.OrderId, r.StoreId, r, caller);

    public GetProductResponse GetProduct(GetProductRequest r, Caller caller) =>
        new() { Product = catalogue.Product(catalogue.Find(r.ProductId) ?? catalogue.Find(r.ProductSku) ?? throw new ApiError(404, "No such product"), r.StoreId) };

    public GetProductCategoryListResponse GetProductCategoryList(GetProductCategoryListRequest r, Caller caller)
    {
        var results = catalogue.Categories();
        return new GetProductCategoryListResponse { Results = results, Meta = new GetProductCategoryListResponseMeta { Parameters = r.Parameters, ResultsCount = results.Count, ResultsTotal = results.Count } };
    }

    public GetProductListResponse GetProductList(GetProductListRequest r, Caller caller)
    {
        var (page, total) = catalogue.List(r.Parameters, r.Parameters?.StoreId);
        return new GetProductListResponse { Results = page, Meta = new GetProductListResponseMeta { Parameters = r.Parameters, ResultsCount = page.Count, ResultsTotal = total } };
    }

    public GetProductListFiltersResponse GetProductListFilters(GetProductListFiltersRequest r, Caller caller)
    {
        var (page, _) = catalogue.List(r.Parameters, r.Parameters?.StoreId);
        return new GetProductListFiltersResponse
        {
            Brands = page.Select(p => p.Brand).Where(b => b != null).ToHashSet(),
            Categories = page.SelectMany(p => p.Categories).ToHashSet(),
            Meta = new GetProductListFiltersResponseMeta { Parameters = r.Parameters },
        };
    }

    public GetProductReviewListResponse GetProductReviewList(GetProductReviewListRequest r, Caller caller)
    {
        var results = catalogue.Reviews(r.Parameters ?? new(), out var total);
        return new GetProductReviewListResponse { Results = results, Meta = new GetProductReviewListResponseMeta { Parameters = r.Parameters, ResultsCount = results.Count, ResultsTotal = total } };
    }

    public GetProductSuggestionsResponse GetProductSuggestions(GetProductSuggestionsRequest r, Caller caller) =>
        new() { Results = new HashSet<ProductSuggestionsDTO> { catalogue.Suggestions(r.ProductIds, r.StoreId, r.SuggestionKind ?? r.SuggestionKinds?.FirstOrDefault()) } };

    public GetDeliveryOptionsResponseDTO GetDeliveryOptions(GetDeliveryOptionsRequestDTO r, Caller caller) =>
        orders.Options(orders.Get(r.OrderId, r.StoreId, caller), r.DeliveryConsignment?.Suburb, r.DeliveryConsignment?.Postcode);

    public GetStandardDeliveryFeesResponseDTO GetStandardDeliveryFees(GetStandardDeliveryFeesRequestDTO r, Caller caller) => new() { DeliveryFees = orders.Fees() };
}

/// <summary>The app API's order routes: the same orders, with the store and fees alongside.</summary>
public sealed class OrderApi(State state, Catalogue catalogue, Orders orders, ShopApi shop)
{
    private PerformOrderActionResponseDTO With(PerformOrderActionResponse r) => new()
    {
        Success = r.Success, Error = r.Error, Meta = r.Meta, Order = r.Order, OrderId = r.OrderId, StoreId = r.StoreId,
        Store = state.Store(r.StoreId), DeliveryFees = orders.Fees(),
    };

    public PerformOrderActionResponseDTO PerformOrderAction(PerformOrderActionRequestDTO request, Customer c) => With(orders.Perform(request, new Caller(c, null)));

    public GetOrderProductSuggestionsResponseDTO GetOrderProductSuggestions(GetOrderProductSuggestionsRequestDTO r, Customer c) =>
        new() { Suggestions = new List<ProductSuggestionsDTO> { catalogue.Suggestions(r.ProductIds, r.StoreId, "checkout") } };

    public GetOrderHistoryResponseDTO GetOrderHistory(GetOrderHistoryRequestDTO r, Customer c, HttpContext ctx) => new()
    {
        Purchases = state.Orders.Values.Where(o => o.CustomerId == c.Id && o.Status != Orders.Draft).Select(orders.Purchase)
            .Concat(c.Purchases.Select(p => p with { DigitalReceiptUrl = State.Self(ctx, p.DigitalReceiptUrl) }))
            .OrderByDescending(p => p.PurchasedAt).ToList(),
    };

    public PerformOrderActionResponseDTO GetMobileCrossOrder(GetMobileCrossOrderRequestDTO r, Customer c) =>
        With(orders.Answer(orders.Get(r.OrderId ?? throw new ApiError(400, "OrderId is required"), r.StoreId, new Caller(c, null)), null));

    /// <summary>Re-reads each shop item against the store's stock: unavailable ones are dropped.</summary>
    public PerformOrderActionResponseDTO UpdateOrderAvailability(UpdateOrderAvailabilityRequestDTO r, Customer c)
    {
        var order = orders.Get(r.OrderId, r.StoreId, new Caller(c, null));
        if (order.Status == Orders.Draft)
            order.OrderItems.RemoveWhere(i => i.Source is "ecommerce" or "ndss" && catalogue.Find(i.SourceIdentifier) is { } p && !catalogue.AvailableAt(p, order.StoreId));
        return With(orders.Answer(order, null));
    }

    public GetDeliveryOptionsResponseDTO GetDeliveryOptions(GetDeliveryOptionsRequestDTO r, Customer c) => shop.GetDeliveryOptions(r, new Caller(c, null));

    public GetStandardDeliveryFeesResponseDTO GetStandardDeliveryFees(GetStandardDeliveryFeesRequestDTO r, Customer c) => new() { DeliveryFees = orders.Fees() };
}
