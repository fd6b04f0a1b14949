/*
 * Pairs an address validity flag with a zone string.
 */
namespace BraraRen.Mobile.Core.Screens.Order.Models
{
    public record DeliveryAddressValidityStatus
    {
        public bool Valid { get; set; }
        public string Zone { get; set; }
    }
}
