/*
 * Sets the status bar colour and icon contrast on the current activity's window.
 */
using System;

using BraraRen.Mobile.Core.Services;
using BraraRen.Mobile.Core.Services.Core.StatusBar;

using Serilog;

using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

using Color = Xamarin.Forms.Color;
using Platform = Xamarin.Essentials.Platform;

namespace BraraRen.Mobile.Android.Services.StatusBar
	{
	public class StatusBarService : ServiceBase<StatusBarService>, IStatusBarService
		{
		public StatusBarService(Lazy<ILogger> loggerFactory)
			: base(loggerFactory)
			{
			}

		public void SetStatusBarTextColor(bool isWhiteText)
			{
			var window = Platform.CurrentActivity.Window;
			var statusBarMode =
					isWhiteText
				? global::Android.Views.StatusBarVisibility.Visible
				: (global::Android.Views.StatusBarVisibility)global::Android.Views.SystemUiFlags.LightStatusBar;
			// Assigning replaces every other system UI flag on the decor view: Visible clears
			// them, giving light icons, and LightStatusBar gives dark icons.
			window.DecorView.SystemUiVisibility = statusBarMode;
			}

		public void SetStatusBarColor(Color color)
			{
			var window = Platform.CurrentActivity.Window;
			window.SetStatusBarColor(color.ToAndroid());

			// Only the app's accent colour gets white status bar text; any other colour switches
			// to dark text.
			if (color == Mobile.Core.Style.Styles.Instance.AppColours.Accent)
				{
				SetStatusBarTextColor(true);
				}
			else
				{
				SetStatusBarTextColor(false);
				}
			}
		}
	}
