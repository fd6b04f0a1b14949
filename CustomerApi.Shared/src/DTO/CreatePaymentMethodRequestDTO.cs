/*
 * Payment method creation request: a gateway identifier and a data string.
 */
namespace CustomerApi.Shared.DTO;

public class CreatePaymentMethodRequestDTO
{
    public string? Data { get; set; }

    public string? PaymentGatewayIdentifier { get; set; }
}
