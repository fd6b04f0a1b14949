/*
 * Tests OrderService against a fake order API that keeps one draft order in memory. Each
 * set_order_item_quantities request is logged in _quantityChanges and applied to _serverItems.
 * Every reply reports store s1 and a copy of the current items. xUnit builds a new instance for
 * each test, so every test starts with an empty order and no logged requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Order;
using BraraRen.DTO.StoreLookup;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.Order.Photo;
using Serilog;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.Enum;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Tests.Services.Order;

/// <summary>
/// The add-to-order buttons of the script list, medication and token screens go
/// through ToggleMedicationInOrder; the server here keeps one draft order.
/// </summary>
public class OrderServiceTests
{
    /// <summary>
    /// The fake server's draft items. Each reply copies them into a new set, so later changes do
    /// not alter an order the service has already received.
    /// </summary>
    private readonly HashSet<OrderItem> _serverItems = new();
    /// <summary>
    /// One entry per quantity request, in call order. Tests count the entries or read their
    /// quantities.
    /// </summary>
    private readonly List<List<SetOrderItemQuantityRequestData>> _quantityChanges = new();
    private readonly OrderService _service;

    public OrderServiceTests()
    {
        // Every action kind gets a successful reply. Only quantity requests change _serverItems,
        // so other actions just report the current order.
        var api = Fake<IOrderApi>.Create().On(nameof(IOrderApi.PerformOrderAction), args =>
        {
            var request = (PerformOrderActionRequestDTO)args[0]!;
            if (request.Kind == "set_order_item_quantities")
            {
                var changes = request.Data!.Value.Deserialize<List<SetOrderItemQuantityRequestData>>()!;
                _quantityChanges.Add(changes);
                foreach (var change in changes)
                {
                    // An item is removed before it is re-added, so a repeated change replaces it
                    // instead of duplicating it. A quantity of 0 leaves it removed: setting P1 to
                    // 0 takes it out of the order.
                    _serverItems.RemoveWhere(x => x.Source == change.Source && x.SourceIdentifier == change.SourceIdentifier);
                    if (change.Quantity > 0)
                        _serverItems.Add(new OrderItem { Source = change.Source, SourceIdentifier = change.SourceIdentifier, Name = change.Name, Quantity = change.Quantity });
                }
            }
            return new PerformOrderActionResponseDTO
            {
                Success = true,
                Store = new StoreStubDTO { StoreId = "s1", StoreName = "Main St Pharmacy" },
                Order = new ShoppingApi.Shared.DTO.Order.Order { OrderId = "o1", StoreId = "s1", Status = "draft", OrderItems = new HashSet<OrderItem>(_serverItems) },
            };
        });
        // "get_Api" is the getter of the factory's Api property, so every call to it returns the
        // same fake API.
        var apiFactory = Fake<IRefitApiFactory<IOrderApi>>.Create().On("get_Api", _ => api.Object);

        _service = new OrderService(
            new Lazy<ILogger>(() => Serilog.Core.Logger.None),
            new Lazy<ICache>(() => Fake<ICache>.Create().Object),
            new Lazy<IRefitApiFactory<IOrderApi>>(() => apiFactory.Object),
            new Lazy<IOrderPreferencesService>(() => Fake<IOrderPreferencesService>.Create().Object),
            new Lazy<IPhotoOrderItemUploadManager>(() => Fake<IPhotoOrderItemUploadManager>.Create().Object),
            new Lazy<IFileSystem>(() => Fake<IFileSystem>.Create().Object));
    }

    /// <summary>
    /// The subscriptions and assertions find this stub by the code "token_script.P1", built from
    /// its source and identifier.
    /// </summary>
    private readonly ProcurableStub _script = new(OrderItemKind.TokenScript, "Asmol", "token_script", "P1");

    [Fact]
    public async Task Toggling_adds_the_script_then_takes_it_out_again()
    {
        // Collects each status pushed for the script, including intermediate ones, across both
        // toggles.
        var states = new List<ItemInOrderStatus>();
        using var subscription = _service.OrderItemStateUpdates
            .Where(x => x.QualifiedProcurementCode == "token_script.P1")
            .Subscribe(x => states.Add(x.Status));

        await _service.ToggleMedicationInOrder(_script);
        Assert.Equal(ItemInOrderStatus.InOrder, (await _service.GetStateOfProcurable(_script)).Status);
        Assert.Equal("s1", _service.CurrentStore.StoreId);

        await _service.ToggleMedicationInOrder(_script);
        Assert.Equal(ItemInOrderStatus.NotInOrder, (await _service.GetStateOfProcurable(_script)).Status);

        // The first toggle sends quantity 1 for P1 and the second sends 0, one request each.
        Assert.Equal(new[] { 1, 0 }, _quantityChanges.Select(x => x.Single(c => c.SourceIdentifier == "P1").Quantity));
        Assert.All(_quantityChanges.SelectMany(x => x), c => Assert.Equal("token_script", c.Source));
        // The first status pushed is Processing, before the server replies. The last is
        // NotInOrder, after the removal.
        Assert.Equal(ItemInOrderStatus.Processing, states.First());
        Assert.Equal(ItemInOrderStatus.NotInOrder, states.Last());
    }

    [Fact]
    public async Task Forcing_the_state_it_already_has_sends_nothing()
    {
        // The first call adds the script. The second finds it already in the order and sends
        // nothing. Forcing P2 out when it was never in sends nothing either, which leaves one
        // request.
        await _service.ToggleMedicationInOrder(_script, forceState: true);
        await _service.ToggleMedicationInOrder(_script, forceState: true);
        await _service.ToggleMedicationInOrder(new ProcurableStub(OrderItemKind.TokenScript, "Other", "token_script", "P2"), forceState: false);

        Assert.Single(_quantityChanges);
    }

    [Fact]
    public async Task Moving_a_filled_order_to_another_store_warns_first()
    {
        var otherStore = new StoreStubDTO { StoreId = "s2", StoreName = "High St Pharmacy" };
        // An empty order raises no warning, even for a different store.
        Assert.False((await _service.GetWarningForChangeStore(otherStore, _service.CurrentOrder)).ShowAlert);

        await _service.ToggleMedicationInOrder(_script);

        Assert.True((await _service.GetWarningForChangeStore(otherStore, _service.CurrentOrder)).ShowAlert);
        // Staying with the current store raises no warning, even with items in the order.
        Assert.False((await _service.GetWarningForChangeStore(_service.CurrentStore, _service.CurrentOrder)).ShowAlert);
    }
}
