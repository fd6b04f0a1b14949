namespace BraraRen.Mobile.Core.Services.Core.RendererResolver;

/// <summary>
/// Describes a service which can find a VisualElement's renderer.
/// </summary>
public interface IRendererResolver
{
    /// <summary>
    /// Gets a renderer.
    /// </summary>
    /// <param name="element">A VisualElement.</param>
    /// <returns>The renderer.</returns>
    object GetRenderer(Xamarin.Forms.VisualElement element);

    /// <summary>
    /// Determines whether an element has a renderer.
    /// </summary>
    /// <param name="element">The maybe-visual element.</param>
    /// <returns>Whether the element has a renderer.</returns>
    bool HasRenderer(Xamarin.Forms.VisualElement element);
}
