/*
 * Class holding an optional payment method ID and a primary flag, which is false unless set.
 */
namespace CustomerApi.Shared.DTO
{
    public class UpdateCustomerPaymentMethodRequestDTO
    {
        public string? CustomerPaymentMethodId { get; set; }
        public bool Primary { get; set; }
    }
}
