/*
 * Mutable records hold a customer's saved ordering choices and a minimal store identity. The
 * choices cover collection method, billing and shipping details, generic preference, payment and
 * rewards number. Nullable fields stay null until a value is set.
 */
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.Enum;

namespace BraraRen.Mobile.Core.Services.Order
{
    public record SavedOrderPreferences
    {
        public OrderConsignmentKind? CollectionMethod { get; set; }
        public bool? ShipToIsSameAsBillTo { get; set; }
        public OrderConsignment BillTo { get; set; }
        public OrderConsignment ShipTo { get; set; }
        public bool? GenericMedicationsPreferred { get; set; }
        public string PaymentMethod { get; set; }
        public CreateOrderPaymentDTO Payment { get; set; }
        public string RewardsNumber { get; set; }
    }

    /// <summary>
    /// StoreStub is a simple id and name pair that satisfies IStoreStub.
    /// </summary>
    public record StoreStub : BraraRen.DTO.Markers.IStoreStub
    {
        public string StoreId { get; set; }
        public string StoreName { get; set; }
    }
}
