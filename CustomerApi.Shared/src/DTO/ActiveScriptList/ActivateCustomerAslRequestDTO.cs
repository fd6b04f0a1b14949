/*
 * Request record that pairs a target customer id and activation data with a device identifier
 * string.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record ActivateCustomerAslRequestDTO
{
    public string ForCustomerId { get; set; }
    public ActiveScriptListActivationDataDTO ActivationData { get; set; }
    public string DeviceIdentifier { get; set; }
}
