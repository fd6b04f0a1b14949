namespace BraraRen.DTO.Payment;

/// <summary>
/// Response to update an existing stored payment method
/// </summary>
public record UpdatePaymentMethodResponseDTO
{
}
