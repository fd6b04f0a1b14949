namespace DebugActions.DTO.Debug;

/// <summary>
/// Value object defining a debug action parameter
/// </summary>
public record DebugParameterDTO
{
    /// <summary>
    /// Gets or sets the debug action parameter name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the debug action parameter type.
    /// </summary>
    public KnownDebugParameterType Type { get; set; }

    /// <summary>
    /// Gets or sets the debug action parameter value.
    /// </summary>
    public string Value { get; set; }
}
