/*
 * Treats an order as new only while its status is exactly "draft".
 */
using ShoppingApi.Shared.DTO.Order;

namespace BraraRen.Mobile.Core.Services
{
    public static class OrderExtensions
    {
        public static bool IsNewOrder(this ShoppingApi.Shared.DTO.Order.Order order) => order.Status == "draft";
    }
}
