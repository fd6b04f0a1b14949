using System;
using System.Threading.Tasks;

namespace DebugActions.DTO.Debug;

/// <summary>
/// A debug action as the app offers it: a local one, or a server one copied from its DebugActionDTO.
/// Perform runs it and gives its outcome.
/// </summary>
public record LocalDebugActionDTO : DebugActionDTO
{
    public LocalDebugActionDTO()
    {
    }

    public LocalDebugActionDTO(DebugActionDTO action) : base(action)
    {
    }

    public Func<Task<object>> Perform { get; init; }
}
