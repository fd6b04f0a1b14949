/*
 * Android side of the app-state service. It reports whether the user allows this app's
 * notifications, and it tries to switch off launcher badges on every notification channel the app
 * has.
 */
using System;
using System.Collections.Generic;
using AndroidX.Core.App;
using JetBrains.Annotations;
using Android.App;
using Serilog;
using BraraRen.Mobile.Core.Services.Core.ApplicationState;

namespace BraraRen.Mobile.Android.Services.ApplicationState
{
	public class ApplicationStateService : BaseApplicationStateService<ApplicationStateService>
	{
		public ApplicationStateService([NotNull] Lazy<ILogger> loggerFactory) : base(loggerFactory)
		{
		}

		public override bool AreNotificationsEnabled()
		{
			return NotificationManagerCompat.From(Application.Context).AreNotificationsEnabled();
		}

		public override string RuntimePlatform => "Android";

		public override void ClearBadge()
		{
			// Badge clearing is best effort. Any exception is swallowed, including a null
			// reference if the channel list does not cast to IEnumerable<NotificationChannel>.
			try
			{
				var channels = NotificationManagerCompat.From(Application.Context).NotificationChannels;
				foreach (var channel in channels as IEnumerable<NotificationChannel>)
				{
					channel.SetShowBadge(false);
				}
			}
			catch
			{ }
		}
	}
}
