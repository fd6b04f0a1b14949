#nullable disable

using System.Collections.Generic;

namespace CustomerApi.Shared.DTO.ActiveScriptList;

/// <summary>
/// Consents defaults to empty, so a body that omits it gives an empty list, not null.
/// </summary>
public record SetCustomerAslConsentStatusRequestDTO
{
    /// <summary>
    /// ASL ID
    /// </summary>
    public string AslId { get; set; }

    /// <summary>
    /// Consents to be updated.
    /// </summary>
    public List<SetAslConsentStatusDTO> Consents { get; set; } = new();

    /// <summary>
    /// Device fingerprint (Identifier).
    /// </summary>
    public string DeviceIdentifier { get; set; }
}
