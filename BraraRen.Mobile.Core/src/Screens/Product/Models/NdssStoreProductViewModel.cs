/*
 * Adds to StoreProductViewModel a customer identifier for procuring the product on a customer's
 * behalf.
 */
using BraraRen.DTO.Markers;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Services.Order;
using ShoppingApi.Shared.DTO.Product;
using ShoppingApi.Shared.Enum;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Product.Models
{
    public class NdssStoreProductViewModel : StoreProductViewModel, IProcurableForCustomer, IProcurable
    {
        public NdssStoreProductViewModel(StoreProductDetailsDTO product, IOrderService orderService) : base(product,
            orderService)
        {
        }

        /// <summary>
        /// Reads the customer set by SetOrderItemStateTracking; when none is set, as after
        /// construction, it yields "self".
        /// </summary>
        public string CustomerId => ForCustomer?.CustomerId ?? "self";
    }
}
