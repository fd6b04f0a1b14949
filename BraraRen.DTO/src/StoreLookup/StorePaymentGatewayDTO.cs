namespace BraraRen.DTO.StoreLookup;

/// <summary>
/// Extra information about how the store is configured in our external payment gateway.
/// </summary>
public record StorePaymentGatewayDTO
{
  /// <summary>
  /// A plain string, so any value deserializes without an enum mapping.
  /// </summary>
  public string Kind { get; set; }
  public string PublicKey { get; set; }
  public string StoreId { get; set; }
}
