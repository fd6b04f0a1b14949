/*
 * Moves a TabbedPage's tab bar to the bottom using the Android platform-specific configuration,
 * which affects only Android.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Application = Xamarin.Forms.Application;

namespace BraraRen.Mobile.Core.Extensions
{
	public static class TabPageExtensions
	{
		public static void SetTabBarBottomOnAndroid(this Xamarin.Forms.TabbedPage page)
		{
			page.On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
		}
	}
}
