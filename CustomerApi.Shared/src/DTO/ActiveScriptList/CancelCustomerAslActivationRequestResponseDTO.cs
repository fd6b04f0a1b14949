/*
 * Carries the outcome of cancelling an ASL activation request: a success flag, error text and ASL
 * summary.
 */
#nullable disable


namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record CancelCustomerAslActivationRequestResponseDTO
{
    public bool Success { get; set; }
    public string Error { get; set; }
    public GetCustomerAslsSummaryResponseDTO Summary { get; set; }
}
