namespace BraraRen.DTO.Payment;

/// <summary>
/// Request to retrieve all saved payment methods associated to this customers account
/// </summary>
public record GetPaymentMethodsRequestDTO
{
}
