namespace BraraRen.DTO.Payment;

/// <summary>
/// Request to update an existing stored payment method
/// </summary>
public record UpdatePaymentMethodRequestDTO
{
    /// <summary>
    /// Identifier of this CustomerPaymentMethod
    /// </summary>
    public string CustomerPaymentMethodId { get; set; }

    /// <summary>
    /// Marks this card as the primary card
    /// </summary>
    public bool Primary { get; set; }

    /// <summary>
    /// Permanently delete this card
    /// </summary>
    public bool Deleted { get; set; }
}
