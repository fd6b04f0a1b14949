/*
 * Carries the outcome of deactivating an ASL: a success flag, error text and ASL summary.
 */
#nullable disable


namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record DeactivateCustomerAslResponseDTO
{
    public bool Success { get; set; }
    public string Error { get; set; }
    public GetCustomerAslsSummaryResponseDTO Summary { get; set; }
}
