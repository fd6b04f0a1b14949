#nullable disable

using System.Collections.Generic;

namespace CustomerApi.Shared.DTO.ActiveScriptList;

/// <summary>
/// Scripts defaults to empty, so a body that omits it gives an empty list, not null.
/// </summary>
public record SetCustomerAslScriptVisibilityRequestDTO
{
    /// <summary>
    /// ASL ID
    /// </summary>
    public string AslId { get; set; }

    /// <summary>
    /// Scripts to be updated.
    /// </summary>
    public List<SetAslScriptVisibilityDTO> Scripts { get; set; } = new();

    /// <summary>
    /// Device fingerprint (Identifier).
    /// </summary>
    public string DeviceIdentifier { get; set; }
}
