/*
 * Request record holding one ASL id and a device identifier, both strings.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record GetCustomerAslRequestDTO
{
    public string AslId { get; set; }
    public string DeviceIdentifier { get; set; }
}
