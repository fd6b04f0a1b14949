namespace DebugActions.DTO.Debug;

/// <summary>
/// The kind of value a debug action parameter takes. Unset is zero, the default when no type was given.
/// </summary>
public enum KnownDebugParameterType
{
    Unset = 0,
    String = 1,
    Number = 2,
    Boolean = 3
}
