/*
 * Bridges push plugin callbacks to the app's push notification service, and draws a local
 * notification when the app does not handle a message itself. Payloads are flat key/value maps;
 * keys prefixed "ext." are pulled into a separate string map before being passed on. Received
 * messages are first offered to the service while the app is in the foreground, and tapped ones
 * are repacked into a category plus extensions map.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;

using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;

using BraraRen.Mobile.Core.Services.Core.PushNotification;

using Plugin.PushNotification;

using Sentry;



namespace BraraRen.Mobile.Android;



public class NotificationHandler : IPushNotificationHandler
	{
	private readonly IPushNotificationService _pushNotificationService;

	public NotificationHandler(IPushNotificationService pushNotificationService)
		{
		_pushNotificationService = pushNotificationService;
		}

	public void OnAction(NotificationResponse response)
		{
		}

	public void OnError(string error)
		{
		SentrySdk.CaptureEvent(new SentryEvent()
			{
			Level = SentryLevel.Warning,
			Message = new SentryMessage() { Message = error },
			});
		}

	public void OnOpened(NotificationResponse response)
		{
		// Precondition: response.Data is a Dictionary<string, object>, or this cast throws.
		_pushNotificationService.OnNotificationTapped(RepackNotificationData((Dictionary<string, object>)response.Data));
		}

	public void OnReceived(IDictionary<string, object> parameters)
		{
		var processes = new ActivityManager.RunningAppProcessInfo();
		ActivityManager.GetMyMemoryState(processes);
		// GetMyMemoryState fills in this process's importance; only Foreground importance counts
		// as in the foreground.
		bool isInForeground = processes.Importance == Importance.Foreground;

		var ext = GetExtensions(parameters.ToDictionary(x => x.Key, x => x.Value));

		// In the background the alert is always shown; in the foreground it is shown only when the
		// service returns false.
		if (!isInForeground || !_pushNotificationService.OnNotificationReceivedInForeground(ext))
			{
			ShowAlert(parameters);
			}
		}

	private IDictionary<string, object> RepackNotificationData(Dictionary<string, object> input)
		{
		// GetValueOrDefault leaves category null when the payload has none.
		var cat = input.GetValueOrDefault("category");
		var ext = GetExtensions(input);

		return new Dictionary<string, object>
			{
			{ "category", cat },
			{ "ext", ext },
			};
		}

	private static Dictionary<string, string> GetExtensions(IDictionary<string, object> input)
		{
		var extTmp = input.Where(x => x.Key.StartsWith("ext."));
		// Strips the four-character "ext." prefix, e.g. "ext.orderId" = 42 becomes "orderId" =
		// "42"; a key of just "ext" is not matched, and null values stay null.
		var ext = extTmp.ToDictionary(x => x.Key[4..], x => x.Value?.ToString());

		return ext;
		}



	/// <summary>
	/// Shows a local notification built from the received notification data
	/// </summary>
	/// <param name="parameters"></param>
	public virtual void ShowAlert(IDictionary<string, object> parameters)
		{
		var context = global::Android.App.Application.Context;

		// Without a parsable "id", every alert uses id 0 with an empty tag, so each new one
		// replaces the previous one in the tray.
		int id = 0;
		var title = context.ApplicationInfo.LoadLabel(context.PackageManager);
		var message = "";
		var tag = "";
		// These are hard-coded resource ids; since iconId is positive, the large-icon branch below
		// always runs.
		var iconId = 2131558400;
		var smallIconId = 2131231028;
		Color color = Color.Rgb(0, 165, 80);
		var channel = PushNotificationManager.DefaultNotificationChannelId;

		if (parameters.TryGetValue("title", out var titleValue))
			{
			title = titleValue.ToString();
			}

		if (parameters.TryGetValue("body", out var messageValue))
			{
			message = messageValue.ToString();
			}

		if (parameters.TryGetValue("id", out var idValue) && int.TryParse(idValue.ToString(), out var identifier))
			{
			id = identifier;
			}

		Intent intent = new Intent(context, typeof(MainActivity));
		Bundle bundle = new();

		// Every payload entry is copied into the intent extras as a string, so MainActivity gets
		// the payload when the notification is tapped.
		foreach (var item in parameters)
			bundle.PutString(item.Key, item.Value.ToString());

		intent.PutExtras(bundle);

		if (PushNotificationManager.NotificationActivityFlags != null)
			intent.SetFlags(PushNotificationManager.NotificationActivityFlags.Value);

		// A random request code keeps pending intents apart, so UpdateCurrent does not overwrite
		// another notification's extras.
		var requestCode = new Java.Util.Random().NextInt();
		var pendingIntent = PendingIntent.GetActivity(context, requestCode, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

		var smallIcon = IconCompat.CreateWithResource(context, smallIconId);

		var notificationBuilder = new NotificationCompat.Builder(context, channel)
				.SetSmallIcon(smallIcon)
				.SetColor((int)color)
				.SetContentTitle(title)
				.SetContentText(message)
				.SetAutoCancel(true)
				.SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
				.SetContentIntent(pendingIntent)
				.SetPriority((int)NotificationPriority.High)
				.SetVibrate(new long[] { 1000, 1000, 1000, 1000, 1000 })
				;

		if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
			{
			notificationBuilder.SetShowWhen(true);
			}
		if (iconId > 0)
			{
			Bitmap largeIconBitmap = BitmapFactory.DecodeResource(context.Resources, iconId);
			notificationBuilder.SetLargeIcon(largeIconBitmap);
			}

		// If the default sound cannot be set, the notification is still posted, just without it.
		try
			{
			notificationBuilder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));
			}
		catch (Exception)
			{
			}

		if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
			{
			var bigTextStyle = new NotificationCompat.BigTextStyle();
			bigTextStyle.BigText(message);
			notificationBuilder.SetStyle(bigTextStyle);
			}

		if (context.GetSystemService(Context.NotificationService) is NotificationManager notificationManager)
			{
			notificationManager.Notify(tag, id, notificationBuilder.Build());
			}
		}
		}
