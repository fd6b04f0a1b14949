using static ShoppingApi.Shared.DTO.Order.PerformOrderActionResponse;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Order;
using BraraRen.Mobile.Core.Helpers.Ads;
using ShoppingApi.Shared.DTO.DeliveryOptions;
using ShoppingApi.Shared.DTO.Product;

namespace BraraRen.Mobile.Core.Services.Order
{
	/// <summary>
	/// Processing sits between NotInOrder and InOrder for items whose change is still in progress.
	/// </summary>
	public enum ItemInOrderStatus
	{
		NotInOrder,
		InOrder,
		Processing,
	}

	public enum OrderDeliveryFeeKind
	{
		/// <summary>
		/// We don't know enough about the order to provide any information about it.
		/// </summary>
		NotDelivery,

		/// <summary>
		/// This item is not subject to delivery fees (eg, due to order value.)
		/// </summary>
		Waived,

		/// <summary>
		/// This order is still missing some information, but is very likely to be a delivery order.
		/// </summary>
		MightBeWaived,

		/// <summary>
		/// Delivery fee isn't waived, so we have to show one.
		/// </summary>
		Fee,
	}

	/// <summary>
	/// Implemented by items that cap how many can be bought in one order.
	/// </summary>
	public interface IMaxPurchaseQuantity
	{
		int MaxPurchaseQuantity { get; }
	}

	/// <summary>
	/// Copies saved preferences into an order and saves them back from an order, so the two calls
	/// work as a pair around checkout.
	/// </summary>
	public interface IOrderPreferencesService
	{
		Task ApplyPreferencesToOrder(MobileOrder order, CancellationToken canceller);
		Task SavePreferencesFromOrder(MobileOrder order, CancellationToken canceller);
		Task<ContactDetailsOnly> GetDefaultContactDetails();
	}

	/// <summary>
	/// Interfaces for items that want to know about stores, and disappear if the store doesn't match.
	/// </summary>
	public interface IHaveStore
	{
		/// <summary>
		/// The source of this information is the backend API, which provides stub containing the store content,
		/// plus information about whether the product is overloaded for the store.
		/// </summary>
		StoreStubDTO Store { get; }
	}

	/// <summary>
	/// Capability marker for objects that need to reach the order service.
	/// </summary>
	public interface IHaveOrderService
	{
		IOrderService OrderService { get; }
	}

	/// <summary>
	/// Reports the order state of a single procurable and publishes later changes through
	/// OrderItemStateUpdates.
	/// </summary>
	public interface IOrderProcurableStateProvider
	{
		/// <summary>
		/// Gives a one-off snapshot; subscribe to OrderItemStateUpdates to hear about later
		/// changes.
		/// </summary>
		Task<OrderItemState> GetStateOfProcurable(IProcurable procurable);

		/// <summary>
		/// Receive update notifications about changes on this order state provider
		/// </summary>
		IObservable<OrderItemState> OrderItemStateUpdates { get; }

		/// <summary>
		/// Medications are stored separately in the API from supplementary products. They're
		/// added asynchronously without overwriting any of the medications already in the order,
		/// and they're stored in such a way that it is impossible to distinguish one medication
		/// occurrence in the order from another.
		///
		/// Since medications are stored together in an undistinguishable list, this method makes
		/// no attempts to deduplicate concurrent actions, so it's possible to, say, toggle the
		/// same medication a bunch of times in parallel, resulting in any number of copies of
		/// it being existing in the API result.
		///
		/// Since guaranteed distinct identifiers are a load bearing part of internal decision
		/// making in e-commerce, the API is strict about duplicate values in the order.
		///
		/// Bad:
		///
		/// Medications:
		/// - Bellergal (validation error - duplicate ID)
		/// - Bellergal Spacetabs (validation error - duplicate ID)
		///
		/// Better:
		///
		/// Medications:
		/// - Bellergal (no longer needed)
		/// - Bellergal Spacetabs
		/// </summary>
		/// <returns>A task that will be resolved when the order itself has changed.</returns>
		/// <param name="forceState">Set to true or false to force the medication into the cart or out of it. Leave it null to toggle.</param>
		/// <param name="customerMedicationId">The MyMedicines record name identifies a specific medication in the order. Failing to specify this field means toggling may have unexpected results.</param>
		Task ToggleMedicationInOrder(IProcurable medication, bool? forceState = null, string customerMedicationId = null);
	}

	/// <summary>
	/// This state exists to solve blurring design problems involving medications ordering their surroundings
	/// instead of requesting a more generic capability. For example, various methods have been previously
	/// hacked onto the full-service Medication object to permit it requesting that its order be updated in various
	/// ways.
	///
	/// However, medications will not always have an interactive order to modify in the future, so it becomes a broken
	/// idiom.
	///
	/// We can fix this by the use of a simple capability marker - rather than elevating "updateorder" to an unconditional function elsewhere.
	/// Firstly, it makes it very clear which objects in the system are dependent on the ability to update an order: also, it
	/// means we have the capability of changing our minds later about how we update an order. For example, if we decided that medications
	/// should not behave as they do now (auto add to order, etc), we can change the behaviour of the method when the instance is a regular Medication.
	///
	/// Lastly, it communicates that the statelessnes of a Medication rests on the ability to request different behaviour by any number of actors in the system.
	/// </summary>
	public interface IOrderService : IOrderProcurableStateProvider
	{
		/// <summary>
		/// Gets or sets the current order. Although we hold an API cached order in
		/// the cached service, eg "GetCachedxxx", we support setting the order
		/// in-memory for preview mode. Also, by holding the order here, we are aware
		/// of the state changes to the order, because we're changing it.
		/// </summary>
		/// <value>The current order.</value>
		MobileOrder CurrentOrder { get; set; }

		/// <summary>
		/// Settable flag shared across the app to show that a submission is under way.
		/// </summary>
		bool SubmittingOrder { get; set; }

		/// <summary>
		/// If the user's order has already been filled by another store, we record the store
		/// here to ensure that we transition instead to the store the order has been filled with.
		/// </summary>
		IStoreStub CurrentStore { get; set; }

		/// <summary>
		/// Submits the provided order action. This does not modify the current order.
		/// </summary>
		/// <returns>The order action.</returns>
		Task<PerformOrderActionResponse> PerformOrderAction<T>(T data, string caller = null, int? line = null);

		/// <summary>
		/// Sets quantity of specified item in order to quantity supplied, and generates reasonable updates
		/// to order.Total. If we end up with some sort of syncing issue we can consider changing
		/// this method to instead just update the total unilaterally.
		/// </summary>
		/// <returns>The item qty.</returns>
		Task SetEcomItemQuantity(IProcurable ecom, SponsorTags sponsorTags, int qty);


		/// <summary>
		/// Publishes the current order to its subscribers; persist (the default) also stores it on
		/// the device, false keeps the change in memory only.
		/// </summary>
		Task SaveOrder(bool persist = true);
		/// <summary>
		/// The update action mutates the order in place; persist behaves as in SaveOrder.
		/// </summary>
		Task UpdateOrder(Action<MobileOrder> update, bool persist = true);
		/// <summary>
		/// The alert string comes back next to the order, so read it even when the order is
		/// returned.
		/// </summary>
		Task<(MobileOrder, string orderSubmissionAlert)> SubmitOrder();

		/// <summary>
		/// For each store in our list of IStoreStub, performs a product list request for the supplied order products. Matches up
		/// a PromotedProductDTO with parent objects that hold the correct prices and categories.
		/// </summary>
		/// <returns>The each store random order products promotions.</returns>
		/// <param name="order">Order.</param>
		Task<List<ProductSuggestionsDTO>> GetUpsellSuggestionsForOrder(MobileOrder order = null);

		/// <summary>
		/// Cancellation is optional, so a call without a token cannot be cancelled.
		/// </summary>
		Task<GetOrderHistoryResponseDTO> GetOrderHistory(CancellationToken canceller = default);

		/// <summary>
		/// Deletes the existing order, and creates a new one (at toStore when given) unless
		/// createNewOrder is false; showMessageToUser tells the user the order was cleared.
		/// </summary>
		/// <returns>The new order.</returns>
		Task ClearOrder(bool createNewOrder = true, IStoreStub toStore = null, bool showMessageToUser = false);

		/// <returns>The delivery options.</returns>
		Task<GetDeliveryOptionsResponseDTO> GetDeliveryOptions(OrderConsignment shipTo, string zone, CancellationToken canceller);
		/// <summary>
		/// Network counterpart of GetCachedStandardDeliveryFees.
		/// </summary>
		Task<GetStandardDeliveryFeesResponseDTO> FetchStandardDeliveryFees(GetStandardDeliveryFeesRequestDTO request, CancellationToken canceller);

		/// <summary>
		/// Store lookup could take a decent time, so we have this localized version of the store
		/// to speed up the delivery options fetch.
		/// </summary>
		/// <returns>The cached standard delivery fees.</returns>
		Task<GetStandardDeliveryFeesResponseDTO> GetCachedStandardDeliveryFees();

		/// <summary>
		/// Call this before ChangeStore to decide whether to warn the user.
		/// </summary>
		Task<ChangeOrderStoreWarning> GetWarningForChangeStore(IStoreStub newStore, MobileOrder order);

		/// <summary>
		/// At this stage, we can assume the order will be valid, although we may
		/// want to fall back if the order has been filled at a new store.
		/// </summary>
		/// <returns>The store.</returns>
		/// <param name="newStore">New store.</param>
		Task<ChangeOrderOutcome> ChangeStore(IStoreStub newStore);

		/// <summary>
		/// Loads one order by purchase id and store id, so both must refer to the same order.
		/// </summary>
		Task<MobileOrder> FetchExistingOrder(string purchaseId, string storeId, CancellationToken canceller = default);
		/// <summary>
		/// Takes a batch of procurables to add together; for a single medication see
		/// ToggleMedicationInOrder.
		/// </summary>
		Task AddMedicationsToOrder(IEnumerable<IProcurable> dueAtStore);
		/// <summary>
		/// Cancellation is optional here too.
		/// </summary>
		Task PrepareForCheckout(CancellationToken canceller = default);
		/// <summary>
		/// Clears the order like ClearOrder, as its name says, but without raising notifications.
		/// </summary>
		Task ClearOrderSilent();
		Task AddPhotoScriptToOrder(AddPhotoScriptToOrderRequest request);
		/// <summary>
		/// Returns the refreshed order together with an optional submission alert, in the same
		/// shape as SubmitOrder.
		/// </summary>
		Task<(MobileOrder, string orderSubmissionAlert)> UpdateOrderAvailability(CancellationToken canceller = default);
	}

	/// <summary>
	/// Unset is the first member and so the default value for an uninitialised field.
	/// </summary>
	public enum CanonicalOrderItemKind
	{
		Unset,
		Ecom,
		Medication,
	}

	/// <summary>
	/// Lists the store ids at which this procurable can be ordered.
	/// </summary>
	public interface IProcurableWithAvailableToOrderAt : IProcurable
	{
		/// <summary>
		/// May be empty; compare against the order's store before adding the item.
		/// </summary>
		List<string> AvailableToOrderAt { get; }
	}
}
