using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Order;
using BraraRen.DTO.StoreLookup;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Ads;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Order.Photo;
using Serilog;
using ShoppingApi.Shared;
using ShoppingApi.Shared.DTO.DeliveryOptions;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.DTO.Product;
using ShoppingApi.Shared.Enum;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Services.Order
{
    /// <summary>
    /// Holds the customer's draft order and changes it through the app API's order actions: every
    /// change goes to the server, and the order the server answers with becomes CurrentOrder.
    /// Items being changed report Processing until the answer arrives. The draft is remembered on
    /// the device (its id and store), so it is picked up again after a restart; photos of paper
    /// scripts are kept on the device too, as the server only receives them.
    /// </summary>
    public class OrderService : NotifyPropertyChangedServiceBase<OrderService>, IOrderService
    {
        public static class CacheKey
        {
            public const string ForCurrentOrder = "order.current";
            public const string ForStandardDeliveryFees = "order.standard-delivery-fees";
        }

        private const string PhotoScriptFolder = "photo-scripts";

        private readonly Lazy<ICache> _cacheFactory;
        private readonly Lazy<IRefitApiFactory<IOrderApi>> _orderApiFactory;
        private readonly Lazy<IOrderPreferencesService> _orderPreferencesService;
        private readonly Lazy<IPhotoOrderItemUploadManager> _photoUploadManager;
        private readonly Lazy<IFileSystem> _fileSystem;

        private readonly Subject<OrderItemState> _orderItemStateUpdates = new();
        private readonly HashSet<string> _processing = new();
        private readonly SemaphoreSlim _changeLock = new(1, 1);
        private MobileOrder _currentOrder;
        private IStoreStub _currentStore;
        private bool _submittingOrder;

        public OrderService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cacheFactory,
            Lazy<IRefitApiFactory<IOrderApi>> orderApiFactory,
            Lazy<IOrderPreferencesService> orderPreferencesService,
            Lazy<IPhotoOrderItemUploadManager> photoUploadManager,
            Lazy<IFileSystem> fileSystem) : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _orderApiFactory = orderApiFactory;
            _orderPreferencesService = orderPreferencesService;
            _photoUploadManager = photoUploadManager;
            _fileSystem = fileSystem;
            OrderItemStateUpdates = _orderItemStateUpdates.AsObservable();
        }

        public ICache Cache => _cacheFactory.Value;
        public IOrderApi OrderApi => _orderApiFactory.Value.Api;
        public IOrderPreferencesService OrderPreferencesService => _orderPreferencesService.Value;
        public IPhotoOrderItemUploadManager PhotoUploadManager => _photoUploadManager.Value;

        /// <summary>
        /// Raises PropertyChanged on every set, also for the same instance.
        /// </summary>
        public MobileOrder CurrentOrder
        {
            get => _currentOrder;
            set
            {
                _currentOrder = value;
                if (value?.Store is { } store)
                    _currentStore = store;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CurrentStore));
            }
        }

        public bool SubmittingOrder
        {
            get => _submittingOrder;
            set => SetField(ref _submittingOrder, value);
        }

        /// <summary>
        /// The store of the current order; it outlives a cleared order, so a new draft starts at the
        /// same store. Null until an order or a store change has named one.
        /// </summary>
        public IStoreStub CurrentStore
        {
            get => _currentStore;
            set => SetField(ref _currentStore, value);
        }

        public IObservable<OrderItemState> OrderItemStateUpdates { get; }

        #region Order items

        public async Task<OrderItemState> GetStateOfProcurable(IProcurable procurable)
        {
            await RestoreOrderIfMissing();
            return StateOf(procurable.QualifiedIdentifier, CurrentOrder);
        }

        /// <summary>
        /// Toggling (forceState null) adds the item when it is not in the order and removes it when
        /// it is; true or false only ever adds or removes. An item already in the wanted state is
        /// left alone and nothing is sent.
        /// </summary>
        public async Task ToggleMedicationInOrder(IProcurable medication, bool? forceState = null, string customerMedicationId = null)
        {
            var state = await GetStateOfProcurable(medication);
            var inOrder = state.Status == ItemInOrderStatus.InOrder;
            var wanted = forceState ?? !inOrder;
            if (wanted == inOrder)
                return;

            var extensions = Extensions(medication, null);
            if (customerMedicationId != null)
                extensions["customer_medication_id"] = customerMedicationId;

            await ChangeItems(new[] { medication }, new[] { ItemData(medication, wanted ? 1 : 0, extensions) });
        }

        /// <summary>
        /// A quantity of zero removes the item. The sponsor tags of a sponsored product travel with
        /// it, so the sponsor can be credited.
        /// </summary>
        public Task SetEcomItemQuantity(IProcurable ecom, SponsorTags sponsorTags, int qty) =>
            ChangeItems(new[] { ecom }, new[] { ItemData(ecom, Math.Max(0, qty), Extensions(ecom, sponsorTags)) });

        /// <summary>
        /// Adds every procurable that is not in the order yet, in one change.
        /// </summary>
        public async Task AddMedicationsToOrder(IEnumerable<IProcurable> dueAtStore)
        {
            await RestoreOrderIfMissing();
            var toAdd = dueAtStore
                .Where(p => StateOf(p.QualifiedIdentifier, CurrentOrder).Status != ItemInOrderStatus.InOrder)
                .GroupBy(p => p.QualifiedIdentifier)
                .Select(g => g.First())
                .ToList();
            if (toAdd.Count == 0)
                return;

            await ChangeItems(toAdd, toAdd.Select(p => ItemData(p, 1, Extensions(p, null))).ToList());
        }

        /// <summary>
        /// Keeps the photo on the device, uploads it for the order and adds it as a paper script
        /// item. A retake (ExistingImageIdentifier) replaces the photo of that item.
        /// </summary>
        public async Task AddPhotoScriptToOrder(AddPhotoScriptToOrderRequest request)
        {
            var order = await EnsureOrder();
            var imageIdentifier = request.ExistingImageIdentifier ?? $"{Guid.NewGuid():N}.jpg";

            var started = DateTimeOffset.Now;
            var path = PhotoPath(imageIdentifier);
            request.PhotoStream.Seek(0, SeekOrigin.Begin);
            await using (var file = File.Create(path))
                await request.PhotoStream.CopyToAsync(file);
            request.Timing.CacheTime = DateTimeOffset.Now - started;

            started = DateTimeOffset.Now;
            await PhotoUploadManager.UploadImageForOrder(order, imageIdentifier, await ReadPhoto(path));
            request.Timing.UploadTime = DateTimeOffset.Now - started;

            if (request.ExistingImageIdentifier == null)
            {
                var procurable = new ProcurableStub(OrderItemKind.PhotoScript, "Paper script", KnownOrderItemSource.PhotoScript, imageIdentifier);
                await ChangeItems(new[] { procurable }, new[] { ItemData(procurable, 1, null) });
            }
            else
            {
                // Same item, new picture: the order is unchanged, its views reload the image.
                await SaveOrder();
            }

            request.Timing.EndTime = DateTimeOffset.Now;
        }

        #endregion

        #region Whole order

        /// <summary>
        /// Any data that maps to an order action kind (see PerformOrderActionRequest): the action
        /// is applied to the current order (a new draft at the current store when there is none)
        /// and the server's answer becomes CurrentOrder.
        /// </summary>
        public async Task<PerformOrderActionResponse> PerformOrderAction<T>(T data, [CallerMemberName] string caller = null, [CallerLineNumber] int? line = null)
        {
            await RestoreOrderIfMissing();
            Logger.Debug("Order action {Kind} from {Caller}:{Line}", typeof(T).Name, caller, line);
            var order = CurrentOrder;
            var request = new BraraRen.DTO.Order.PerformOrderActionRequest<T>
            {
                OrderId = order?.OrderId,
                StoreId = order?.StoreId ?? CurrentStore?.StoreId,
                Data = data,
            };
            var response = await Send(request);
            await Apply(response);
            return response;
        }

        /// <summary>
        /// Publishes an order changed in place. WhenAnyValue passes on only a value unlike the last,
        /// and that last value is this same order, so null goes first: subscribers skip it (or wait
        /// on it) and then see the order again.
        /// </summary>
        public async Task SaveOrder(bool persist = true)
        {
            var order = CurrentOrder;
            CurrentOrder = null;
            CurrentOrder = order;
            if (persist && order != null)
                await Cache.Insert(CacheKey.ForCurrentOrder, new SavedOrder(order.OrderId, order.StoreId));
        }

        public async Task UpdateOrder(Action<MobileOrder> update, bool persist = true)
        {
            if (CurrentOrder == null)
                return;
            update(CurrentOrder);
            await SaveOrder(persist);
        }

        /// <summary>
        /// Forgets the current order (on the device; a draft on the server is simply left behind)
        /// and, unless createNewOrder is false, starts a new draft at toStore or the current store.
        /// </summary>
        public async Task ClearOrder(bool createNewOrder = true, IStoreStub toStore = null, bool showMessageToUser = false)
        {
            var old = CurrentOrder;
            CurrentOrder = null;
            await Cache.Invalidate(CacheKey.ForCurrentOrder);
            if (toStore != null)
                CurrentStore = toStore;
            PublishStates(old, null);

            if (createNewOrder)
                await PerformOrderAction(new GetOrderRequestDTO());

            if (showMessageToUser)
                RxExtensions.TryShowToast("Your order has been cleared");
        }

        /// <summary>
        /// Forgets the order and its store without telling anyone, so the next fetch starts a new
        /// draft at the customer's primary store. Callers clear an order that is missing or empty:
        /// a draft with items that the device remembered from an earlier run is kept.
        /// </summary>
        public async Task ClearOrderSilent()
        {
            await RestoreOrderIfMissing();
            if (_currentOrder?.OrderItems?.Any() == true)
                return;
            _currentOrder = null;
            _currentStore = null;
            await Cache.Invalidate(CacheKey.ForCurrentOrder);
        }

        /// <summary>
        /// Fills the order from the saved preferences and the profile (addresses, payment,
        /// generics) before the checkout screens show it.
        /// </summary>
        public async Task PrepareForCheckout(CancellationToken canceller = default)
        {
            var order = await EnsureOrder();
            await OrderPreferencesService.ApplyPreferencesToOrder(order, canceller);
            await SaveOrder();
        }

        /// <summary>
        /// Asks the server to recheck the items against the store; the message names any item it
        /// took out, and is null when nothing changed.
        /// </summary>
        public async Task<(MobileOrder, string orderSubmissionAlert)> UpdateOrderAvailability(CancellationToken canceller = default)
        {
            var before = await EnsureOrder();
            var response = await OrderApi.UpdateOrderAvailability(new UpdateOrderAvailabilityRequestDTO
            {
                OrderId = before.OrderId,
                StoreId = before.StoreId,
            }, canceller);
            ThrowIfFailed(response);
            await Apply(response);

            var now = CurrentOrder?.OrderItems?.Select(x => x.GetQualifiedIdentifier()).ToHashSet() ?? new HashSet<string>();
            var removed = (before.OrderItems ?? new HashSet<OrderItem>())
                .Where(x => !now.Contains(x.GetQualifiedIdentifier()))
                .Select(x => x.Name)
                .ToList();
            var message = removed.Count == 0
                ? null
                : $"{string.Join(", ", removed)} {(removed.Count == 1 ? "is" : "are")} no longer available at {before.Store?.StoreName ?? "this store"} and {(removed.Count == 1 ? "has" : "have")} been removed from your order.";
            return (CurrentOrder, message);
        }

        /// <summary>
        /// Submits the current order with the checkout choices made on it. On success the choices
        /// are saved as preferences, a new draft is started at the same store and the submitted
        /// order is returned; a refusal comes back as the alert, with no order.
        /// </summary>
        public async Task<(MobileOrder, string orderSubmissionAlert)> SubmitOrder()
        {
            var order = await EnsureOrder();
            SubmittingOrder = true;
            try
            {
                var delivery = order.CollectionMethod == OrderConsignmentKind.ShipTo;
                var submission = new SubmitOrderRequest
                {
                    OrderId = order.OrderId,
                    StoreId = order.StoreId,
                    CustomerId = order.CustomerId,
                    Source = order.Source,
                    BillTo = delivery && order.MyDeliveryAddressIsAlsoMyBillingAddress ? order.ShipTo : order.BillTo,
                    ShipTo = delivery ? order.ShipTo : null,
                    DeliveryProvider = delivery ? order.DeliveryOption?.Identifier : KnownOrderDeliveryProvider.None,
                    DeliveryOption = delivery ? order.DeliveryOption : null,
                    LoyaltyCardNumber = order.RewardsNumber,
                    BurnLoyaltyPoints = order.BurnLoyaltyPoints,
                    Notes = order.Notes,
                    OverrideSubstitutionPreference = order.GenericBrandPreferred,
                    RequestCallback = order.CallToDiscussOrder,
                    PaymentMethod = order.PaymentMethod,
                    PaymentMethodData = order.PaymentDetails is { } payment ? JsonSerializer.SerializeToElement(payment) : null,
                };

                var response = await OrderApi.PerformOrderAction(new BraraRen.DTO.Order.PerformOrderActionRequest<SubmitOrderRequest>
                {
                    OrderId = order.OrderId,
                    StoreId = order.StoreId,
                    Data = submission,
                });
                if (!response.Success || response.Order == null)
                    return (null, response.Error?.Message ?? "Your order could not be submitted.");

                var submitted = new MobileOrder(order, response.Store ?? order.Store, response.DeliveryFees ?? order.DeliveryFees, response.Order, PhotoStreamFactory);
                await OrderPreferencesService.SavePreferencesFromOrder(order, CancellationToken.None);
                await ClearOrder(createNewOrder: true, toStore: order.Store);
                return (submitted, null);
            }
            finally
            {
                SubmittingOrder = false;
            }
        }

        /// <summary>
        /// The items of the order start a new draft at the new store, one by one, so one the store
        /// does not stock is left out (and named in the outcome) rather than failing the move.
        /// </summary>
        public async Task<ChangeOrderOutcome> ChangeStore(IStoreStub newStore)
        {
            await RestoreOrderIfMissing();
            var old = CurrentOrder;
            if (newStore == null || old?.StoreId == newStore.StoreId)
                return ChangeOrderOutcome.None;

            var oldItems = old?.OrderItems?.ToList() ?? new List<OrderItem>();
            var oldTotal = old?.OrderItemsTotalIncludingTax ?? 0m;

            CurrentOrder = null;
            CurrentStore = newStore;
            // The old draft is forgotten on the device too, or the fetch would restore it.
            await Cache.Invalidate(CacheKey.ForCurrentOrder);
            await PerformOrderAction(new GetOrderRequestDTO());

            var removed = new List<string>();
            foreach (var item in oldItems)
            {
                try
                {
                    if (item is PhotoScriptOrderItem photo && File.Exists(PhotoPath(photo.SourceIdentifier)))
                        await PhotoUploadManager.UploadImageForOrder(CurrentOrder, photo.SourceIdentifier, await ReadPhoto(PhotoPath(photo.SourceIdentifier)));
                    var procurable = item.AsProcurable();
                    await ChangeItems(new[] { procurable }, new[] { ItemData(procurable, item.Quantity, item.Data is { ValueKind: JsonValueKind.Object } data ? ExtensionsOf(data) : null) });
                }
                catch (Exception e)
                {
                    Logger.Warning(e, "{Item} could not move to store {Store}", item.Name, newStore.StoreId);
                    removed.Add(item.Name);
                }
            }
            PublishStates(old, CurrentOrder);

            var newItems = CurrentOrder?.OrderItems?.ToList() ?? new List<OrderItem>();
            var changes = oldItems.Select(x => x.GetOrderItemKind())
                .Concat(newItems.Select(x => x.GetOrderItemKind()))
                .Distinct()
                .ToDictionary(kind => kind, kind => new Difference<int>(
                    oldItems.Where(x => x.GetOrderItemKind() == kind).Sum(x => x.Quantity),
                    newItems.Where(x => x.GetOrderItemKind() == kind).Sum(x => x.Quantity)));

            var outcome = ChangeOrderOutcome.Success(old?.Store?.StoreName ?? old?.StoreId, newStore.StoreName ?? newStore.StoreId, changes, oldTotal, CurrentOrder?.OrderItemsTotalIncludingTax ?? 0m);
            outcome.RemovedItems = removed;
            return outcome;
        }

        /// <summary>
        /// A move is worth a warning only when there is something to move.
        /// </summary>
        public Task<ChangeOrderStoreWarning> GetWarningForChangeStore(IStoreStub newStore, MobileOrder order)
        {
            if (order?.OrderItems?.Any() != true || newStore == null || order.StoreId == newStore.StoreId)
                return Task.FromResult(ChangeOrderStoreWarning.None);

            return Task.FromResult(ChangeOrderStoreWarning.With(
                $"Your order will move to {newStore.StoreName ?? "the new pharmacy"}. Prices may change, and items it doesn't stock will be removed."));
        }

        #endregion

        #region Other orders and order data

        /// <summary>
        /// A submitted (or any other) order, read on its own: CurrentOrder is not touched.
        /// </summary>
        public async Task<MobileOrder> FetchExistingOrder(string purchaseId, string storeId, CancellationToken canceller = default)
        {
            var response = await OrderApi.GetMobileCrossOrder(new GetMobileCrossOrderRequestDTO { OrderId = purchaseId, StoreId = storeId }, canceller);
            ThrowIfFailed(response);
            return new MobileOrder(null, response.Store, response.DeliveryFees, response.Order, PhotoStreamFactory);
        }

        public Task<GetOrderHistoryResponseDTO> GetOrderHistory(CancellationToken canceller = default) =>
            OrderApi.GetOrderHistory(new GetOrderHistoryRequestDTO(), canceller);

        public Task<GetDeliveryOptionsResponseDTO> GetDeliveryOptions(OrderConsignment shipTo, string zone, CancellationToken canceller)
        {
            var order = CurrentOrder;
            return OrderApi.GetDeliveryOptions(new GetDeliveryOptionsRequestDTO
            {
                OrderId = order?.OrderId,
                StoreId = order?.StoreId ?? CurrentStore?.StoreId,
                KnownDeliveryZone = zone,
                DeliveryConsignment = shipTo == null ? null : new AddressOnlyDTO
                {
                    Line1 = shipTo.Line1,
                    Line2 = shipTo.Line2,
                    Line3 = shipTo.Line3,
                    Suburb = shipTo.Locality,
                    Postcode = shipTo.Postcode,
                    StateOrProvince = shipTo.Region,
                    Country = shipTo.Country,
                },
            }, canceller);
        }

        public Task<GetStandardDeliveryFeesResponseDTO> FetchStandardDeliveryFees(GetStandardDeliveryFeesRequestDTO request, CancellationToken canceller) =>
            Cache.FetchAndCache(CacheKey.ForStandardDeliveryFees, () => OrderApi.GetStandardDeliveryFees(request, canceller), canceller: canceller);

        public Task<GetStandardDeliveryFeesResponseDTO> GetCachedStandardDeliveryFees() =>
            Cache.GetOrDefault(CacheKey.ForStandardDeliveryFees, default(GetStandardDeliveryFeesResponseDTO));

        /// <summary>
        /// Suggestions of the order's store for the shop products in the order.
        /// </summary>
        public async Task<List<ProductSuggestionsDTO>> GetUpsellSuggestionsForOrder(MobileOrder order = null)
        {
            order ??= CurrentOrder;
            var response = await OrderApi.GetOrderProductSuggestions(new GetOrderProductSuggestionsRequestDTO
            {
                StoreId = order?.StoreId ?? CurrentStore?.StoreId,
                ProductIds = order?.OrderItems?
                    .Where(x => x.GetCanonicalOrderItemKind() == CanonicalOrderItemKind.Ecom)
                    .Select(x => x.SourceIdentifier)
                    .ToList() ?? new List<string>(),
            });
            return response?.Suggestions ?? new List<ProductSuggestionsDTO>();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Marks the items Processing, sends the new quantities and takes the answer as the order;
        /// the items get their new state, or back their old one if the change fails.
        /// </summary>
        private async Task ChangeItems(IReadOnlyCollection<IProcurable> procurables, IReadOnlyCollection<SetOrderItemQuantityRequestData> data)
        {
            await _changeLock.WaitAsync();
            try
            {
                await RestoreOrderIfMissing();
                lock (_processing)
                    foreach (var p in procurables)
                        _processing.Add(p.QualifiedIdentifier);
                foreach (var p in procurables)
                    _orderItemStateUpdates.OnNext(StateOf(p.QualifiedIdentifier, CurrentOrder));

                var before = CurrentOrder;
                try
                {
                    await PerformOrderAction(data.ToHashSet());
                }
                finally
                {
                    lock (_processing)
                        foreach (var p in procurables)
                            _processing.Remove(p.QualifiedIdentifier);
                    foreach (var p in procurables)
                        _orderItemStateUpdates.OnNext(StateOf(p.QualifiedIdentifier, CurrentOrder ?? before));
                }
            }
            finally
            {
                _changeLock.Release();
            }
        }

        private async Task<PerformOrderActionResponseDTO> Send(PerformOrderActionRequestDTO request)
        {
            var response = await OrderApi.PerformOrderAction(request);
            ThrowIfFailed(response);
            return response;
        }

        private static void ThrowIfFailed(PerformOrderActionResponse response)
        {
            if (response == null || !response.Success || response.Order == null)
                throw new InvalidOperationException(response?.Error?.Message ?? "The order could not be updated.");
        }

        /// <summary>
        /// The answer becomes CurrentOrder, keeping the checkout choices made on the device for the
        /// same order; it is remembered, and every item whose state changed is published.
        /// </summary>
        private async Task Apply(PerformOrderActionResponseDTO response)
        {
            var previous = CurrentOrder;
            var sameOrder = previous != null && previous.OrderId == response.Order.OrderId;
            var next = new MobileOrder(
                sameOrder ? previous : null,
                response.Store ?? (sameOrder ? previous.Store : null),
                response.DeliveryFees ?? (sameOrder ? previous.DeliveryFees : null),
                response.Order,
                PhotoStreamFactory);

            CurrentOrder = next;
            await Cache.Insert(CacheKey.ForCurrentOrder, new SavedOrder(next.OrderId, next.StoreId));
            PublishStates(previous, next);
        }

        private void PublishStates(MobileOrder before, MobileOrder after)
        {
            var identifiers = (before?.OrderItems ?? Enumerable.Empty<OrderItem>())
                .Concat(after?.OrderItems ?? Enumerable.Empty<OrderItem>())
                .Select(x => x.GetQualifiedIdentifier())
                .Distinct()
                .ToList();
            foreach (var identifier in identifiers)
                _orderItemStateUpdates.OnNext(StateOf(identifier, after));
        }

        private OrderItemState StateOf(string qualifiedIdentifier, MobileOrder order)
        {
            bool processing;
            lock (_processing)
                processing = _processing.Contains(qualifiedIdentifier);

            var state = order?.OrderItems != null
                ? order.GetStateOf(qualifiedIdentifier)
                : new OrderItemState { QualifiedProcurementCode = qualifiedIdentifier, Status = ItemInOrderStatus.NotInOrder };

            if (processing)
                state.Status = ItemInOrderStatus.Processing;
            return state;
        }

        private async Task<MobileOrder> EnsureOrder()
        {
            await RestoreOrderIfMissing();
            if (CurrentOrder == null)
                await PerformOrderAction(new GetOrderRequestDTO());
            return CurrentOrder;
        }

        /// <summary>
        /// After a restart the draft remembered on the device is read again from the server; a
        /// draft that is gone (or no longer a draft) is forgotten.
        /// </summary>
        private async Task RestoreOrderIfMissing()
        {
            if (_currentOrder != null)
                return;
            var saved = await Cache.GetOrDefault<SavedOrder>(CacheKey.ForCurrentOrder, null);
            if (saved?.OrderId == null || _currentOrder != null)
                return;
            try
            {
                var response = await Send(new BraraRen.DTO.Order.PerformOrderActionRequest<GetOrderRequestDTO>
                {
                    OrderId = saved.OrderId,
                    StoreId = saved.StoreId,
                    Data = new GetOrderRequestDTO { OrderId = saved.OrderId },
                });
                if (_currentOrder == null && response.Order.IsNewOrder())
                    await Apply(response);
                else if (_currentOrder == null)
                    await Cache.Invalidate(CacheKey.ForCurrentOrder);
            }
            catch (Exception e)
            {
                Logger.Warning(e, "The remembered order {OrderId} could not be read", saved.OrderId);
                await Cache.Invalidate(CacheKey.ForCurrentOrder);
            }
        }

        private static SetOrderItemQuantityRequestData ItemData(IProcurable procurable, int quantity, Dictionary<string, string> extensions) => new()
        {
            Source = procurable.Source,
            SourceIdentifier = procurable.SourceIdentifier,
            Name = procurable.Name,
            Quantity = quantity,
            Extensions = extensions is { Count: > 0 } ? JsonSerializer.SerializeToElement(extensions) : null,
        };

        /// <summary>
        /// The customer an item is for (NDSS products can be for a dependant) and the sponsor tags
        /// of a sponsored product, under the extension keys the server knows.
        /// </summary>
        private static Dictionary<string, string> Extensions(IProcurable procurable, SponsorTags sponsorTags)
        {
            var extensions = new Dictionary<string, string>();
            if (procurable is IProcurableForCustomer { CustomerId: { } customerId })
                extensions[KnownItemExtension.CustomerId] = customerId;
            if (sponsorTags?.IsSponsored() == true)
            {
                extensions[KnownItemExtension.SponsorAdId] = sponsorTags.SponsorAdId;
                extensions[KnownItemExtension.SponsorPageLocation] = sponsorTags.SponsorPageLocation;
                extensions[KnownItemExtension.SponsorPageViewId] = sponsorTags.SponsorPageViewId;
            }
            return extensions;
        }

        /// <summary>
        /// The customer an item of another order is for, read back from its data.
        /// </summary>
        private static Dictionary<string, string> ExtensionsOf(JsonElement data)
        {
            var extensions = new Dictionary<string, string>();
            foreach (var key in new[] { KnownItemExtension.CustomerId, KnownItemExtension.CustomerNdssNumber })
                if (data.TryGetProperty(key, out var value) && value.ValueKind == JsonValueKind.String)
                    extensions[key] = value.GetString();
            return extensions;
        }

        private string PhotoPath(string imageIdentifier)
        {
            var folder = Path.Combine(_fileSystem.Value.AppDataDirectory, PhotoScriptFolder);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Path.GetFileName(imageIdentifier));
        }

        private static async Task<MemoryStream> ReadPhoto(string path)
        {
            var stream = new MemoryStream(await File.ReadAllBytesAsync(path));
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Photos are read from the copy kept on the device; the full size and the thumbnail are
        /// the same picture.
        /// </summary>
        private Func<CancellationToken, Task<MemoryStream>> PhotoStreamFactory(string imageIdentifier, PhotoScriptItemImageKind kind) =>
            _ => ReadPhoto(PhotoPath(imageIdentifier));

        /// <summary>
        /// What the device remembers of the draft order between runs.
        /// </summary>
        public record SavedOrder(string OrderId, string StoreId);

        #endregion
    }
}
