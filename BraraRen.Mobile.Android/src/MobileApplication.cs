/*
 * Android application entry point that sets up error reporting, the DryIoc container, push
 * notifications and Branch deep linking when the process starts. OnCreate runs these in a fixed
 * order: Sentry first, then the container, then push setup and Branch, which both resolve services
 * from that container.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Android.App;
using Android.OS;
using Android.Runtime;

using BranchXamarinSDK;

using DryIoc;

using Microsoft.Extensions.Configuration;

using BraraRen.Mobile.Android.Configuration;
using BraraRen.Mobile.Core.Configuration;
using BraraRen.Mobile.Core.Container;
using BraraRen.Mobile.Core.Services.Core.PushNotification;
using BraraRen.Mobile.Core.Services.Core.StatusBar;

using Plugin.PushNotification;

using Sentry;


namespace BraraRen.Mobile.Android;
[Application]
[MetaData("io.branch.sdk.auto_link_disable", Value = "false")]
public class MobileApplication : Application
	{
	public static IConfiguration Configuration => PlatformSetup.Configuration;

	/// <summary>
	/// Null until OnCreate builds it, so anything resolving services has to run after that.
	/// </summary>
	public static IContainer Container { get; private set; }

	public MobileApplication(nint handle, JniHandleOwnership transfer)
		: base(handle, transfer)
			{
			}

		public override void OnCreate()
			{
			Core.Configuration.Setup.InitSentry(Configuration);

			var containerBuilder = new ContainerBuilder();
			// The container scans this Android assembly plus the platform registrations, so
			// SetupPushNotifications can resolve the Android handler from it.
			Container = containerBuilder.Build(PlatformSetup.Environment, PlatformSetup.Configuration, new List<Assembly>() { GetType().Assembly }, new List<Action<IContainer, IEnvironment, IConfiguration>>()
				{
				PlatformSetup.Registrations
				});

			base.OnCreate();

			// A push setup failure is swallowed so the app still starts; with a debugger attached
			// it breaks here instead.
			try
				{
				SetupPushNotifications();
				}
			catch
				{
				if (System.Diagnostics.Debugger.IsAttached)
					System.Diagnostics.Debugger.Break();
				}
			InitBranch();
			}

			private void SetupPushNotifications()
					{
					// Notification channels exist from Android O on, so the default channel id and
					// name are only set there.
					if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
						{
						//Change for your default notification channel id here
						PushNotificationManager.DefaultNotificationChannelId = "Notifications";

						//Change for your default notification channel name here
						PushNotificationManager.DefaultNotificationChannelName = "Notifications";
						}

					PushNotificationManager.Initialize(this, Container.Resolve<IPushNotificationHandler>(), false, true, false);
					}


			void InitBranch()
					{
					string branchApiKey = Configuration["Branch:ApiKey"];
					// With no Branch key configured, Branch is never initialised.
					if (string.IsNullOrWhiteSpace(branchApiKey))
						{
						return;
						}
					var branchService = Container.Resolve<Core.Services.Branch.IBranchService>();
					// The comparison ignores case, so "Dev" or "DEV" also turns on Branch logging.
					var isDev = string.Equals("dev", Configuration["App:Environment"], StringComparison.InvariantCultureIgnoreCase);

					Branch.EnableLogging = isDev;
					BranchAndroid.Init(this, branchApiKey, branchService);
					}
	}
