using BraraRen.DTO.Shared;

namespace BraraRen.Mobile.Core.Screens.Cart.Controls.Header
{
    /// <summary>
    /// A view model whose shopping is fixed to one customer (e.g. NDSS products for a dependant);
    /// null when the cart is not fixed to anyone.
    /// </summary>
    public interface ICartHeaderViewModel
    {
        CustomerStubDTO FixedCustomer { get; }
    }
}
