/*
 * Builds the Android app's configuration and registers Android services in the DryIoc container.
 * Configuration is built on first read: core setup layers its sources, PlatformConfiguration adds
 * appsettings.json from the APK assets, and the Lazy caches the result. Registrations is the
 * container entry point. It installs one shared AndroidClientHandler as the HttpMessageHandler,
 * then the app-state service, the notification handler and the push service.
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
using BraraRen.Mobile.Core.Services.Api.Settings;
using System.Net.Http;
using BraraRen.Mobile.Core.Services.Core.PushNotification;
using BraraRen.Mobile.Android.Services.PushNotifications;
using Plugin.PushNotification;
using BraraRen.Mobile.Core.Services.LogoutHandler;
using BraraRen.Mobile.Core.Services.APIClientFactory;
using Sentry.Http;

namespace BraraRen.Mobile.Android.Configuration
{
    public class PlatformSetup
    {
		/// <summary>
		/// Assets are not read until Configuration is first used, so Application.Context must exist
		/// by then. This Lazy constructor runs the factory only once, even if threads race for the
		/// value.
		/// </summary>
		private static readonly Lazy<IConfiguration> _configurationFactory = new Lazy<IConfiguration>(() => BraraRen.Mobile.Core.Configuration.Setup.ConfigurePlatformProject(BraraRen.Mobile.Core.Configuration.Setup.ConfigureNetStandardProject(BraraRen.Mobile.Core.Configuration.Setup.Configuration), PlatformConfiguration).Build());

		public PlatformSetup()
		{
		}

		public static IEnvironment Environment { get; } = new AppEnvironment { RuntimePlatform = nameof(BraraRen.Mobile.Core.Services.Core.ApplicationState.EssentialPlatform.Android) };

        public static IConfiguration Configuration => _configurationFactory.Value;

        /// <summary>
        /// Each read returns a new delegate. Assets.Open runs only when the core setup invokes it
        /// on the builder.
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
            // Replace swaps out any push service registered earlier instead of adding a second
            // one. No reuse is passed, so the container's default reuse applies.
            container.Register<IPushNotificationService, AndroidPushNotificationService>(ifAlreadyRegistered: IfAlreadyRegistered.Replace);
        }

        /// <summary>
        /// Registered as an instance, so every resolution of HttpMessageHandler gets this same
        /// AndroidClientHandler object.
        /// </summary>
        private static void RegisterHttpHandler(IContainer container)
        {
            var rootHandler = new AndroidClientHandler();
            container.RegisterInstance<HttpMessageHandler>(rootHandler);
        }
    }
}
