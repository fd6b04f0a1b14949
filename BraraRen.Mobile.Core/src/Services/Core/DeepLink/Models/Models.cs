namespace BraraRen.Mobile.Core.Services.Core.DeepLink.Models;


/// <summary>
/// Describes the deep link handling outcome.
/// </summary>
public enum DeeplinkOutcome
{
    /// <summary>
    /// The link was not handled.
    /// </summary>
    NotHandled = 0,

    /// <summary>
    /// The link was handled.
    /// </summary>
    Handled = 1,

    /// <summary>
    /// The handling resulted in an error.
    /// </summary>
    Errored = 2,
}

/// <summary>
/// Describes known deep link kind.
/// </summary>
public enum KnownDeepLinkKind
{
    /// <summary>
    /// The link type is unknown.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Describes an electronic prescription deep link.
    /// </summary>
    ElectronicPrescription = 1,
}
