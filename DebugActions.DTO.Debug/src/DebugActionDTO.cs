using System.Collections.Generic;

namespace DebugActions.DTO.Debug;

/// <summary>
/// Value object describing a debug action that can fetch data
/// </summary>
public record DebugActionDTO
{
    /// <summary>
    /// The debug action's data provider name  (e.g. family, project, eventing, grouping, wiki, config, database)
    /// </summary>
    public string ProviderIdentifier { get; set; }

    /// <summary>
    /// The debug action's name identifing the action to perform (e.g. filter, get, remove )
    /// </summary>
    public string ActionIdentifier { get; set; }

    /// <summary>
    /// The debug action's title 
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// The debug action's small description of what is going to be fetched through the debug action execution
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// The debug action's parameters that can be used to call the provider action.
    /// </summary>
    public List<DebugParameterDTO> Parameters { get; set; }

    /// <summary>
    /// Default constructor
    /// </summary>
    public DebugActionDTO()
    {
        // Starts empty rather than null, so callers can add parameters straight away. Record
        // equality compares this list by reference, so two actions with identical parameters still
        // differ unless they share one list.
        Parameters = new List<DebugParameterDTO>();
    }
}
