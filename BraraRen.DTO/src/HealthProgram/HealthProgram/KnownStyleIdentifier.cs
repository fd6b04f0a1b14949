namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Contains known style identifiers.
/// </summary>
public static class KnownStyleIdentifier
{
    /// <summary>
    /// The style identifier that represents the primary color of the app.
    /// </summary>
    public const string Primary = "primary";

    /// <summary>
    /// The style identifier that represents the accent color of the app.
    /// </summary>
    public const string Accent = "accent";

    /// <summary>
    /// The style identifier for items to convey information.
    /// </summary>
    public const string Information = "information";

    /// <summary>
    /// The style identifier that represents positive emotions.
    /// </summary>
    public const string Positive = "positive";

    /// <summary>
    /// The style identifier that represents a warning.
    /// </summary>
    public const string Warning = "warning";

    /// <summary>
    /// The style identifier that represents negative emotions.
    /// </summary>
    public const string Negative = "negative";

    /// <summary>
    /// The style identifier that represents a disabled item.
    /// </summary>
    public const string Disabled = "disabled";
}
