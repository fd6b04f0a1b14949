/*
 * Response record with the same three members as the activation response: flag, optional error and
 * optional summary.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record ProvideCustomerAslActivationDataResponseDTO
{
    public bool Success { get; set; }
    public string? Error { get; set; }
    public GetCustomerAslsSummaryResponseDTO? Summary { get; set; }
}
