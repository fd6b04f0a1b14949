#nullable disable


namespace CustomerApi.Shared.DTO.ActiveScriptList;

/// <summary>
/// Targets an ASL by customer rather than by ASL ID; FromStoreId may be left unset.
/// </summary>
public record CancelCustomerAslActivationRequestRequestDTO
{
    /// <summary>
    /// Customer ID of the ASL we want to cancel. Can either be a customer ID of a principal or any of its dependants.
    /// </summary>
    public string ForCustomerId { get; set; }

    /// <summary>
    /// An optional StoreId (UUID) of the store where this request originated. This will come from the mobile app.
    /// </summary>
    public string FromStoreId { get; set; }
}
