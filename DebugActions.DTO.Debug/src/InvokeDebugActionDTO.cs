using System.Collections.Generic;

namespace DebugActions.DTO.Debug;

/// <summary>
/// Runs the server action named by ProviderIdentifier and ActionIdentifier with the given parameters.
/// </summary>
public record InvokeDebugActionRequestDTO
{
    public string ProviderIdentifier { get; set; }

    public string ActionIdentifier { get; set; }

    public List<DebugParameterDTO> Parameters { get; set; } = new();
}

/// <summary>
/// What running a server debug action gave.
/// </summary>
public record InvokeDebugActionResponseDTO
{
    public DebugActionOutcomeDTO Outcome { get; set; }
}
