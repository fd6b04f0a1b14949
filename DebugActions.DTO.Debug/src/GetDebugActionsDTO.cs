using System.Collections.Generic;

namespace DebugActions.DTO.Debug;

/// <summary>
/// Asks the server for the debug actions of the named contexts.
/// </summary>
public record GetDebugActionsRequestDTO
{
    public HashSet<string> Contexts { get; set; } = new();
}

/// <summary>
/// The server's debug actions for the requested contexts.
/// </summary>
public record GetDebugActionsResponseDTO
{
    public List<DebugActionDTO> Actions { get; set; } = new();
}
