/*
 * Extends the shared push notification service with the runtime notification permission needed
 * from Android 13 on. EnsurePermissionsCheck runs the base check first. Then, on API 33 and later,
 * it checks NotificationPermission, which declares POST_NOTIFICATIONS, and requests it if needed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.OS;

using BraraRen.ApiClient;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.ApplicationState;
using BraraRen.Mobile.Core.Services.Core.DeviceDetails;
using BraraRen.Mobile.Core.Services.Core.DeviceId;
using BraraRen.Mobile.Core.Services.Core.PushNotification;
using BraraRen.Mobile.Core.Services.User;

using NodaTime;

using Plugin.PushNotification;

using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Android.Services.PushNotifications;
public class AndroidPushNotificationService : PushNotificationService
	{
	/// <summary>
	/// Resolved lazily, on first use of Permissions.
	/// </summary>
	private readonly Lazy<IPermissions> _permissions;

	public IPermissions Permissions => _permissions.Value;
	public AndroidPushNotificationService(Lazy<ILogger> loggerFactory, Lazy<IPushNotification> pushNotificationFactory, Lazy<ISecureStorage> secureStorageFactory, Lazy<IClock> clockFactory, Lazy<IDeviceIdProvider> deviceIdProviderFactory, Lazy<IDeviceDetailProvider> deviceDetailProvider, Lazy<IRefitApiFactory<IUserApi>> userApiFactory, Lazy<IApplicationStateService> applicationStateService, Lazy<IBrowser> browser, Lazy<IPermissions> permissions, Lazy<IUserService> userService) : base(loggerFactory, pushNotificationFactory, secureStorageFactory, clockFactory, deviceIdProviderFactory, deviceDetailProvider, userApiFactory, applicationStateService, browser, userService)
		{
		_permissions = permissions;
		}



	public async override Task<bool> EnsurePermissionsCheck()
		{
		await base.EnsurePermissionsCheck();

		// Before Tiramisu (API 33), posting notifications needs no runtime grant, so true is
		// returned.
		if (Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu)
			{
			return true;
			}

		var status = await Permissions.CheckStatusAsync<NotificationPermission>();
		var result = status == Xamarin.Essentials.PermissionStatus.Granted;
		// The user is prompted only when the permission is not already granted; a denial returns
		// false.
		if (!result)
			{
			var newStatus = await Permissions.RequestAsync<NotificationPermission>();
			result = newStatus == Xamarin.Essentials.PermissionStatus.Granted;
			}

		return result;
		}
	}

public class NotificationPermission : Xamarin.Essentials.Permissions.BasePlatformPermission
	{
	/// <summary>
	/// Marked as runtime so Xamarin.Essentials asks the user for it.
	/// </summary>
	public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
	  new List<(string androidPermission, bool isRuntime)>
	  {
			(global::Android.Manifest.Permission.PostNotifications, true),
	  }.ToArray();
	}
