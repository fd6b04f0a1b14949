using System;

namespace BraraRen.Mobile.Core.Services.Core.DeepLink.Models;

/// <summary>
/// The response when a page is given a deep link.
/// </summary>
public class HandleDeeplinkResponse
{
    /// <summary>
    /// The deep link that was provided.
    /// </summary>
    public Uri? Uri { get; set; }

    /// <summary>
    /// Whether the given deep link was handled.
    /// </summary>
    public DeeplinkOutcome Outcome { get; set; }

    /// <summary>
    /// Who handled the deep link
    /// </summary>
    public string? HandledBy { get; set; }
}
