/*
 * Request record naming two customer ids and a kind string for the target id, plus store and user
 * fields for whoever provides the data and the activation data itself.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record ProvideCustomerAslActivationDataRequestDTO
{
    public string CustomerId { get; set; }
    public string ForCustomerId { get; set; }
    public string ForCustomerIdKind { get; set; }
    public string ProvidedByStoreId { get; set; }
    public string ProvidedByUserName { get; set; }
    public string ProvidedByUserId { get; set; }
    public ActiveScriptListActivationDataDTO ActivationData { get; set; }
}
