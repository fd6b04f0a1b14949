/*
 * Response record that wraps a single detail item, and Detail is not declared nullable.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record GetCustomerAslResponseDTO
{
    public AslDetailItemDTO Detail { get; set; }
}
