using Prism.Common;
using Prism.Navigation;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;

/// <summary>
/// Used to Navigate to a TabbedPage Tab
/// </summary>
public record TabNavigationRequest
{
    /// <summary>
    /// Key this request travels under; nameof ties it to the type name, so renaming the record
    /// changes the key.
    /// </summary>
    public const string Parameter = nameof(TabNavigationRequest);

    /// <summary>
    /// Name of the Tab to navigate to
    /// </summary>
    public string? SelectTab { get; set; }

    /// <summary>
    /// Parameters to pass to the page
    /// </summary>
    public INavigationParameters Parameters { get; set; } = new NavigationParameters();

    public TabNavigationRequest()
    {
    }

    public TabNavigationRequest(string tab)
    {
        SelectTab = tab;
    }

    public TabNavigationRequest(string tab, params (string, object?)[] parameters)
    {
        SelectTab = tab;
        Parameters = new NavigationParameters();
        // Pairs are added in order; passing none leaves Parameters empty, never null.
        foreach (var (Key, Value) in parameters)
            Parameters.Add(Key, Value);
    }
}
