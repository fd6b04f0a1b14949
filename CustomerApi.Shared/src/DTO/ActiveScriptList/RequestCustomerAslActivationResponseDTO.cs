/*
 * Reports an activation outcome as a success flag, an error text and a nested summary response.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record RequestCustomerAslActivationResponseDTO
{
    public bool Success { get; set; }

    public string Error { get; set; }

    public GetCustomerAslsSummaryResponseDTO Summary { get; set; }
}
