/*
 * Looks up the Xamarin.Forms Android renderer for an element; HasRenderer is true when GetRenderer
 * returns one that is not null.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BraraRen.Mobile.Android.Services.RendererResolver;


public class AndroidRendererResolver : BraraRen.Mobile.Core.Services.Core.RendererResolver.IRendererResolver
	{
	public object GetRenderer(VisualElement element)
			{
			return Platform.GetRenderer(element);
			}

		public bool HasRenderer(VisualElement element)
			{
			return GetRenderer(element) != null;
			}
		}
