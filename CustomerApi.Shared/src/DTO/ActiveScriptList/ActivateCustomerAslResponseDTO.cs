/*
 * Response record holding a success flag, an optional error text and an optional summary.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record ActivateCustomerAslResponseDTO
{
    public bool Success { get; set; }
    public string? Error { get; set; }
    public GetCustomerAslsSummaryResponseDTO? Summary { get; set; }
}
