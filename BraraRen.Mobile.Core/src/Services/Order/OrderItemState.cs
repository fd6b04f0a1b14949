/*
 * Tracks one order item's state: its qualified procurement code, its status in the order, the
 * chosen quantity and an optional quantity limit.
 */
using BraraRen.Mobile.Core.Screens.Ndss;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using ShoppingApi.Shared.DTO.Order;

namespace BraraRen.Mobile.Core.Services.Order
{
    public record OrderItemState
    {
        public string QualifiedProcurementCode { get; set; }
        
        public ItemInOrderStatus Status { get; set; }
        public int Quantity { get; set; }
        public int? MaxQuantity { get; set; }
    }
}
