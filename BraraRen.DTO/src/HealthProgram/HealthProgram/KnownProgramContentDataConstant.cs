namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Contains known well constants for health program content.
/// </summary>
public static class KnownProgramContentDataConstant
{
    /// <summary>
    /// URL indicates the key to a URL. The value is always a string with a complete URL.
    /// </summary>
    public const string UrlKey = "url";

    /// <summary>
    /// This indicates the key containing a preferred URL content consumption method. The value will be one of the <see cref="PreferredUrlPresentationEmbedded"/> or <see cref="PreferredUrlPresentationExternal"/> constants.
    /// </summary>
    public const string PreferredUrlPresentationKey = "preferred-url-presentation";

    /// <summary>
    /// A string that is the value of <see cref="PreferredUrlPresentationKey"/> that indicates that the content is to be shown "embedded" within the app.
    /// </summary>
    public const string PreferredUrlPresentationEmbedded = "embedded";

    /// <summary>
    /// A string that is the value of <see cref="PreferredUrlPresentationKey"/> that indicates that the content is to be shown "externally" to the app.
    /// </summary>
    public const string PreferredUrlPresentationExternal = "external";
}
