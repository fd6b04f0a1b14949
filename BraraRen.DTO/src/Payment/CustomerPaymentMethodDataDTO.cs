namespace BraraRen.DTO.Payment;

/// <summary>
/// Data structure containing details about a payment method - generally this will be a credit/debit card, only contains details for an Ingenico card
/// </summary>
public class CustomerPaymentMethodDataDTO
{
    /// <summary>
    /// Expiry date of this card i.e. "08/22"
    /// </summary>
    public string CardExpiry { get; set; }

    /// <summary>
    /// Cardholders name
    /// </summary>
    public string CardHolder { get; set; }

    /// <summary>
    /// Obfuscated number of this card - i.e. "2345********2345"
    /// </summary>
    public string CardNumber { get; set; }

    /// <summary>
    /// StoreId associated with this card
    /// </summary>
    public string StoreId { get; set; }

    /// <summary>
    /// Store Name associated with this card
    /// </summary>
    public string StoreName { get; set; }
}
