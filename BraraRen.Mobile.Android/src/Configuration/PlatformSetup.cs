/*
 * Supplies the Android configuration and container registrations. Configuration is built once,
 * lazily: core setup composes its sources, then PlatformConfiguration adds appsettings.json from
 * the APK assets. Registrations runs first RegisterHttpHandler, then the app-state,
 * notification-handler and push-service mappings. The push service is a replacing singleton.
 */
using System;
using DryIoc;
using Xamarin.Android.Net;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Container;
using BraraRen.Mobile.Core.Services.Core.ApplicationState;
using BraraRen.Mobile.Android.Services.ApplicationState;
using Microsoft.Extensions.Configuration;
using IEnvironment = BraraRen.Mobile.Core.Container.IEnvironment;
using System.Net.Http;
using BraraRen.Mobile.Core.Services.Core.PushNotification;
using BraraRen.Mobile.Android.Services.PushNotifications;
using Plugin.PushNotification;
using Sentry.Http;

namespace BraraRen.Mobile.Android.Configuration
{
    public class PlatformSetup
    {
        /// <summary>
        /// The factory runs on the first read of Configuration, which needs Application.Context to
        /// read assets. The default thread-safe Lazy mode builds the value only once.
        /// </summary>
        private static readonly Lazy<IConfiguration> _configurationFactory = new Lazy<IConfiguration>(() => Core.Configuration.Setup.ConfigurePlatformProject(Core.Configuration.Setup.ConfigureNetStandardProject(Core.Configuration.Setup.Configuration), PlatformConfiguration).Build());

		public PlatformSetup()
		{
		}

		public static IEnvironment Environment { get; } = new AppEnvironment { RuntimePlatform = nameof(Core.Services.Core.ApplicationState.EssentialPlatform.Android) };

        public static IConfiguration Configuration => _configurationFactory.Value;

        /// <summary>
        /// Opening the asset is deferred until the builder applies this delegate, not done when the
        /// property is read.
        /// </summary>
        private static Action<ConfigurationBuilder> PlatformConfiguration => builder =>
        {
            builder.AddJsonStream(global::Android.App.Application.Context.Assets.Open("appsettings.json"));
        };

        public static void Registrations(IContainer container, IEnvironment environment, IConfiguration configuration)
        {
            RegisterHttpHandler(container);
            container.Register<IApplicationStateService, ApplicationStateService>();
            container.Register<IPushNotificationHandler, NotificationHandler>();
            // Replace overrides any push service registered earlier; one instance, as every service
            // (it keeps a tap parked on the PIN screen). The other registrations use the container's
            // default rule.
            container.Register<IPushNotificationService, AndroidPushNotificationService>(Reuse.Singleton, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
        }

        /// <summary>
        /// An instance registration: every consumer asking for HttpMessageHandler receives the same
        /// AndroidClientHandler.
        /// </summary>
        private static void RegisterHttpHandler(IContainer container)
        {
            var rootHandler = new AndroidClientHandler();
            container.RegisterInstance<HttpMessageHandler>(rootHandler);
        }
    }
}
