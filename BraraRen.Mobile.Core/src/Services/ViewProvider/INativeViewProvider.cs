/*
 * Returns a View for a source object and a string identifier.
 */
namespace BraraRen.Mobile.Core.Services.ViewProvider
{
	public interface INativeViewProvider
	{
		View GetNativeView(object source, string identifier);
	}
}
