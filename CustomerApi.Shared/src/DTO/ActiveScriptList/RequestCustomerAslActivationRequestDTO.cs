/*
 * Names the customer and the store, by string ids, for activation.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record RequestCustomerAslActivationRequestDTO
{
    public string ForCustomerId { get; set; }

    public string FromStoreId { get; set; }
}
