using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Navigation;

/// <summary>
/// Used by the Mobile app to create new "pages" that require data when navigating to them.
/// </summary>
public class NavigationRequestDTO
{
    /// <summary>
    /// Short JSON names keep the payload small; renaming them breaks apps already sending these
    /// keys.
    /// </summary>
    [JsonPropertyName("r")]
    public string  Route      { get; set; }
    /// <summary>
    /// Starts empty rather than null so callers can add parameters without a null check.
    /// </summary>
    [JsonPropertyName("ps")]
    public Dictionary<string, object> NavigationParameters { get; set; } = new Dictionary<string, object>();
    /// <summary>
    /// Causes the view to be embedded in the Navigation control Page
    /// </summary>

    [JsonPropertyName("n")]
    public bool EmbedInNavigationController { get; set; } = false;

    /// <summary>
    /// Should we just Push / Pop, or are these child separate navigation instances?
    /// </summary>
    [JsonPropertyName("m")]
    public NavigationMethod NavigationMethod { get; set; }
}
