/*
 * Request record holding a customer id, an optional list of ASL ids, a device identifier and an
 * optional conformance identifier.
 */
using System.Collections.Generic;

namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record SynchroniseCustomerAslsRequestDTO
{
    public string CustomerId { get; set; }
    public List<string>? AslIds { get; set; }
    public string DeviceIdentifier { get; set; }
    public string? ConformanceIdentifier { get; set; }
}
