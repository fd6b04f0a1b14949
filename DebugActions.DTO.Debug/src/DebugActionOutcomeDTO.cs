using System.Collections.Generic;

namespace DebugActions.DTO.Debug;

/// <summary>
/// Value object that holds the a debug action output.
/// </summary>
public record DebugActionOutcomeDTO
{
    /// <summary>
    /// Gets or sets whether the action execution was successful
    /// </summary>
    public bool Success { get; set; }

    /// <summary>
    /// Gets or sets the human readable message about the action execution, maningly used for failure outcome scenarios.
    /// </summary>
    public string Message { get; set; }

    public object Payload { get; set; }
    /// <summary>
    /// Adding a duplicate name has no effect; the default string comparer is ordinal and
    /// case-sensitive.
    /// </summary>
    public HashSet<string> ContinueWith { get; set; }


    /// <summary>
    /// Default constructor 
    /// </summary>
    public DebugActionOutcomeDTO()
    {
        // Starts empty, so an outcome with no follow-up actions has an empty set, not null.
        ContinueWith = new HashSet<string>();
    }
}
