/*
 * A reactive view model for a customer's NDSS product that also acts as a procurable order item.
 * When it is constructed, it seeds OrderState from the order service and then follows that
 * service's live updates that match its qualified identifier. Subscriptions live in Disposables
 * and are torn down in Dispose.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Screens.Scripts.Extensions;
using BraraRen.Mobile.Core.Services.Order;
using ReactiveUI;
using Serilog;
using ShoppingApi.Shared.Enum;
using CustomerApi.Shared.DTO;
using OrderItemKind = ShoppingApi.Shared.Enum.OrderItemKind;
using ProcurableState = CustomerApi.Shared.DTO.ProcurableState;

namespace BraraRen.Mobile.Core.Screens.Scripts.Ndss;

#nullable enable

public class NdssProductViewModel : ReactiveUI.ReactiveObject,
    IDisposable,
    IProcurableForCustomer,
    IRegisterAsSelf,
    IProcurable
{
    private readonly Lazy<ILogger> _logger;
    private readonly Lazy<IOrderProcurableStateProvider> _orderService;

    /// <summary>
    /// Each access builds a logger tagged with the runtime type.
    /// </summary>
    public ILogger Logger => _logger.Value.ForContext(GetType());
    public IOrderProcurableStateProvider OrderService => _orderService.Value;

    private CustomerStubDTO _customer;
    private CustomerProductDTO _product;
    private OrderItemState _orderState;

    public CustomerStubDTO Customer { get => _customer; set => this.RaiseAndSetIfChanged(ref _customer, value); }
    public string CustomerId => Customer.CustomerId;
    public CustomerProductDTO Product { get => _product; set => this.RaiseAndSetIfChanged(ref _product, value); }

    public OrderItemState OrderState { get => _orderState; set => this.RaiseAndSetIfChanged(ref _orderState, value); }


    public ProcurableState ProcurableState { get; set; } = ProcurableState.Unset;

    public CompositeDisposable Disposables { get; } = new ();

    public NdssProductViewModel(CustomerProductDTO product, CustomerStubDTO customer, Lazy<ILogger> logger, Lazy<IOrderProcurableStateProvider> orderService)
    {
        _product = product;
        _customer = customer;
        _logger = logger;
        _orderService = orderService;

        // The subclass check runs on the runtime type, so the null placeholder never subscribes to
        // order state.
        if (this is not NullNdssProductViewModel)
        {
            // The initial state is fetched asynchronously and merged with the update stream.
            // Whichever arrives later overwrites OrderState.
            Observable.StartAsync(() => OrderService.GetStateOfProcurable(this))
                .Merge(OrderService.OrderItemStateUpdates.Where(x => x.QualifiedProcurementCode == ((IProcurable)this).QualifiedIdentifier))
                .Subscribe(state => OrderState = state)
                .DisposeWith(Disposables);
        }
    }

    /// <summary>
    /// Completed at the end of Dispose. TrySetResult keeps a second Dispose call from throwing.
    /// </summary>
    protected readonly TaskCompletionSource<bool> _disposalCompletion
        = new TaskCompletionSource<bool>();

    /// <summary>
    /// For example, customer "c1" with identifier "abc" gives "c1.ndss.abc". A null CustomerId
    /// becomes "self".
    /// </summary>
    string IProcurable.QualifiedIdentifier => $"{CustomerId ?? "self"}.{Source}.{SourceIdentifier}";

    public string Name => _product.Name;
    public string Source => "ndss";
    public string SourceIdentifier => Product.Identifier;
    public OrderItemKind Kind => OrderItemKind.MedicalProduct;

    public virtual string Id => Product.StableIdentifier();

    public void Dispose()
    {
        // Disposal errors are logged and swallowed, so the completion source is still set.
        try
        {
            Disposables.Dispose();
        }
        catch (Exception exc)
        {
            Logger.Error(exc, "An error occurred when disposing {Type}", GetType().Name);
        }

        _disposalCompletion.TrySetResult(true);
    }
}
