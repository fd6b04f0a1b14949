/*
 * Builds the app's DryIoc container. Build puts the core assembly first in the scan list, then
 * GetContainerWithRegistrations creates the container with its rules and runs each Register step
 * in a fixed order. Most steps reflect over the scanned assemblies through GetTypesFromAssemblies,
 * which caches each assembly's types for the life of this builder. The container's default
 * duplicate policy is Replace, so a later registration of the same service type wins over an
 * earlier one. Caller overrides run last, and the finished container is also published through the
 * static Container property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CustomerApi.Shared.Converters;
using BranchXamarinSDK;
using DebugActions.Client;
using DryIoc;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Controls.NavigationPage;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Analytics.Providers;
using BraraRen.Mobile.Core.Services.Core.Analytics.Providers.Internal;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Core.InMemoryLog;
using BraraRen.Mobile.Core.Services.Core.LazyView;
using BraraRen.Mobile.Core.Services.Core.VmToView;
using BraraRen.Mobile.Core.Services.DebugActions;
using BraraRen.Mobile.Core.Services.Navigation;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Style;
using BraraRen.Mobile.Core.Screens;
using BraraRen.Mobile.Core.Screens.ActiveScriptList;
using BraraRen.Mobile.Core.Screens.Order.Checkout;
using JetBrains.Annotations;
using NodaTime;
using NodaTime.Serialization.SystemTextJson;
using Plugin.PushNotification;
using Prism.AppModel;
using Prism.Behaviors;
using Prism.Common;
using Prism.Events;
using Prism.Services;
using ReactiveMarbles.CacheDatabase.Core;
using ReactiveMarbles.CacheDatabase.SystemTextJson;
using Serilog;
using Xamarin.Essentials.Interfaces;
using Xamarin.Essentials.Implementation;
using IAppInfo = Xamarin.Essentials.Interfaces.IAppInfo;
using INavigationService = Prism.Navigation.INavigationService;
using IPermissions = Xamarin.Essentials.Interfaces.IPermissions;
using Microsoft.Extensions.Configuration;

namespace BraraRen.Mobile.Core.Container
{
	public class ContainerBuilder
	{
		/// <summary>
		/// Set only at the end of Build, after the overrides have run, so it stays null while Build
		/// is running; a second Build call overwrites it.
		/// </summary>
		public static IContainer Container { get; private set; }

		/// <summary>
		/// Creates a <see cref="IContainer"/> for general use in the app.
		/// </summary>
		/// <returns>the composition root of the app</returns>
		public virtual IContainer Build([NotNull] IEnvironment environment, [NotNull] IConfiguration configuration, List<Assembly> searchAssemblies, List<Action<IContainer, IEnvironment, IConfiguration>> overrides = null)
		{
			// The profiling scope wraps the whole build, overrides included.
			using (this.ProfileMethodStep())
			{
				// A null override list is treated as empty, so the loop below needs no null check.
				overrides ??= new List<Action<IContainer, IEnvironment, IConfiguration>>();

				// The core assembly always comes first, so types from searchAssemblies are
				// registered after it; under the Replace default they win shared service types.
				// searchAssemblies must not be null, because Concat throws on a null source.
				var assemblies = new[] { typeof(ContainerBuilder).Assembly }.Concat(searchAssemblies).ToList();

				var container = GetContainerWithRegistrations(environment, configuration, assemblies);

				// Overrides see the fully registered container and run in list order, so the last
				// one to register a given service type wins.
				foreach (var option in overrides)
				{
					option(container, environment, configuration);
				}

				Container = container;
				return container;
			}
		}

		private IContainer GetContainerWithRegistrations(IEnvironment environment,
															IConfiguration configuration,
															List<Assembly> assemblies)
		{
			using (this.ProfileMethodStep())
			{
				// Rules: disposable transients are allowed, the constructor whose arguments can
				// all be resolved is chosen, Func<T> and Lazy<T> resolve without their own
				// registration, duplicates replace earlier ones by default, and a dispose stack
				// trace is captured.
				DryIoc.Container container = new DryIoc.Container(rules =>
				{
					var newRules = rules.WithoutThrowOnRegisteringDisposableTransient()
						.With(FactoryMethod.ConstructorWithResolvableArguments)
						.WithFuncAndLazyWithoutRegistration()
						.WithDefaultIfAlreadyRegistered(IfAlreadyRegistered.Replace)
						.WithCaptureContainerDisposeStackTrace();

					// iOS allows no runtime code generation, so there the container interprets
					// resolution expressions instead of compiling them.
					if (environment.RuntimePlatform == "iOS")
					{
						newRules = newRules.WithoutFastExpressionCompiler().WithUseInterpretation();
					}

					return newRules;
				});

				container.RegisterInstance(configuration);

				container.RegisterInstance<IRuntimeSearchAssemblyCollection>(
					RuntimeSearchAssemblyCollection.ForAssemblies(assemblies));

				// Services and VM base defs
				AddLogging(container, configuration);
				// The order matters. AddLogging runs first so that Log.Logger is configured before
				// RegisterViewModels logs through it. RegisterXamarinEssentials runs after
				// RegisterAuxilliary, so its singleton ISecureStorage replaces the one registered
				// there. RegisterSelfRegisterables runs last, so its registrations replace any
				// earlier one for the same type.
				RegisterPrismTypes(container);
				RegisterPages(container, assemblies);
				RegisterServices(container, assemblies);
				RegisterAuxilliary(container, assemblies);
				RegisterXamarinEssentials(container);
				RegisterViewModels(container, assemblies);
				RegisterAnalytics(container);
				RegisterHttp(container);
				RegisterSelfRegisterables(container, assemblies);

				return container;
			}
		}

		private void RegisterSelfRegisterables(IContainer container, List<Assembly> assemblies)
		{
			// Only concrete types that implement IRegisterAsSelf are registered, each under its
			// own concrete type.
			var types = GetTypesFromAssemblies(assemblies, t => !t.IsAbstract && t.ImplementsServiceType<IRegisterAsSelf>());

			foreach (var type in types)
			{
				// Transient with asResolutionCall, so each dependency on the type is resolved by a
				// separate Resolve call rather than inlined into the parent's construction
				// expression.
				container.Register(
					type,
					Reuse.Transient,
					Made.Of(FactoryMethod.ConstructorWithResolvableArguments),
					setup: Setup.With(asResolutionCall: true),
					ifAlreadyRegistered: IfAlreadyRegistered.Replace);
			}
		}

		private void RegisterAnalytics(DryIoc.Container container)
		{
			using (this.ProfileMethodStep())
			{
				// AppendNewImplementation adds this provider alongside any other
				// IAnalyticsProvider instead of replacing it, so a later provider registered the
				// same way does not remove the no-op one.
				container.Register<IAnalyticsProvider, NoopAnalyticsProvider>(ifAlreadyRegistered: IfAlreadyRegistered.AppendNewImplementation);
			}
		}

		private void RegisterViewModels(IContainer container, List<Assembly> assemblies)
		{
			using (this.ProfileMethodStep())
			{
				// Keeps these interface types out of the service types each view model is
				// registered under, so a view model that implements one is never resolved through
				// it.
				var doNotRegisterViewModelsAs = new HashSet<Type>
				{ //these view models are entries in dictionaries, and should not be instantiated uniquely by our container builder
					typeof(IOrderProcurableStateProvider),
				};

				var vmBase = typeof(BraraRen.Mobile.Core.Screens.Abstractions.ViewModel.ViewModelBase);
				var observableVmBase = typeof(BraraRen.Mobile.Core.Screens.Abstractions.ViewModel.ObservableViewModelBase);
				var dialogBase = typeof(BraraRen.Mobile.Core.Screens.Abstractions.Dialog.DialogBaseViewModel);

				// Three separate scans. A type that matches more than one base therefore appears
				// more than once in the concatenated sequence below.
				var vmTypes = GetTypesFromAssemblies(assemblies, t => !t.IsAbstract && t.IsSubclassOf(vmBase));
				var observableVmTypes = GetTypesFromAssemblies(assemblies, t => !t.IsAbstract && t.IsSubclassOf(observableVmBase));
				var dialogBases = GetTypesFromAssemblies(assemblies, t => !t.IsAbstract && t.IsSubclassOf(dialogBase));

				foreach (var type in vmTypes.Concat(observableVmTypes).Concat(dialogBases))
				{
					Log.Logger.Verbose("Registered {ImplementationType} against {ServiceType}", type.Name, type.Name);
					// RegisterMany registers each view model under its own type and the other
					// types it implements, non-public ones included. Keep means the first
					// registration of a service type stays: if two view models share an interface,
					// the one scanned first, core assembly before search assemblies, is the one
					// resolved for it.
					container.RegisterMany(
						new[] { type },
						Reuse.Transient,
						ifAlreadyRegistered: IfAlreadyRegistered.Keep,
						nonPublicServiceTypes: true,
						serviceTypeCondition: x => !doNotRegisterViewModelsAs.Contains(x)
						);
				}
			}
		}

		private void RegisterXamarinEssentials(IContainer container)
		{
			using (this.ProfileMethodStep())
			{
				// IFileSystem keeps the default transient reuse, while every other Essentials
				// wrapper here is a singleton.
				container.Register<IFileSystem, FileSystemImplementation>();
				container.Register<IAppInfo, AppInfoImplementation>(reuse: Reuse.Singleton);
				container.Register<IDeviceInfo, DeviceInfoImplementation>(reuse: Reuse.Singleton);
				container.Register<IDeviceDisplay, DeviceDisplayImplementation>(reuse: Reuse.Singleton);
				container.Register<ISecureStorage, SecureStorageImplementation>(reuse: Reuse.Singleton);
				container.Register<IVersionTracking, VersionTrackingImplementation>(reuse: Reuse.Singleton);
				container.Register<IWebAuthenticator, WebAuthenticatorImplementation>(reuse: Reuse.Singleton);
				container.Register<IClipboard, ClipboardImplementation>(reuse: Reuse.Singleton);
				container.Register<IBrowser, BrowserImplementation>(reuse: Reuse.Singleton);
				container.Register<IGeolocation, GeolocationImplementation>(reuse: Reuse.Singleton);
				container.Register<IEmail, EmailImplementation>(reuse: Reuse.Singleton);
				container.Register<IShare, ShareImplementation>(reuse: Reuse.Singleton);
				container.Register<IMap, MapImplementation>(reuse: Reuse.Singleton);
				container.Register<IPhoneDialer, PhoneDialerImplementation>(reuse: Reuse.Singleton);
				container.Register<IMediaPicker, MediaPickerImplementation>(reuse: Reuse.Singleton);
				container.Register<IClipboard, ClipboardImplementation>(reuse: Reuse.Singleton);
				container.Register<IPermissions, PermissionsImplementation>(reuse: Reuse.Singleton);
				container.Register<ISms, SmsImplementation>(reuse: Reuse.Singleton);
				container.Register<ILauncher, LauncherImplementation>(reuse: Reuse.Singleton);
			}
		}

		private void RegisterServices(IContainer container, List<Assembly> assemblies)
		{
			using (var m = this.ProfileMethodStep())
			{
				bool useNameAndType = false;
				// Each concrete ServiceBase subclass becomes a singleton. With Replace, a type
				// found in a later assembly takes over any service type that an earlier one
				// registered.
				var serviceBase = typeof(Services.ServiceBase);
				foreach (var type in GetTypesFromAssemblies(assemblies,
					t => !t.IsAbstract && t.IsSubclassOf(serviceBase)))
				{
					// RegisterMany creates one factory for all of the type's service types, so
					// resolving the class or any of its interfaces yields the same singleton
					// instance.
					container.RegisterMany(new[] { type }, 
						Reuse.Singleton,
						setup: Setup.With(asResolutionCall: useNameAndType),
						ifAlreadyRegistered: IfAlreadyRegistered.Replace,
						nonPublicServiceTypes: true);
				}

				// The debug-actions service derives from the debug-actions client's base, not from
				// ServiceBase, so the scan above leaves it out.
				container.Register<IDebugActionService, DebugActionsService>(Reuse.Singleton);
			}
		}

		/// <summary>
		/// Per-builder cache, keyed by assembly, so repeated scans reflect each assembly only once.
		/// </summary>
		private readonly Dictionary<Assembly, Type[]> _asmTypes = new Dictionary<Assembly, Type[]>();
		/// <summary>
		/// An iterator: nothing is scanned until the caller enumerates the result, and the
		/// profiling scope ends only when enumeration finishes or is disposed. Types come in
		/// assembly order, then in the order Assembly.GetTypes returns them.
		/// </summary>
		public IEnumerable<Type> GetTypesFromAssemblies(List<Assembly> assemblies, Func<Type, bool> predicate)
		{
			using (var m = this.ProfileMethodStep())
			{
				foreach (var assembly in assemblies)
				{
					if (!_asmTypes.TryGetValue(assembly, out var asmTypes))
					{
						asmTypes = assembly.GetTypes();
						_asmTypes[assembly] = asmTypes;
					}
					foreach (var type in asmTypes)
					{
						if (predicate(type)) yield return type;
					}
				}
			}
		}

		private void RegisterPages(IContainer container, List<Assembly> assemblies)
		{
			using (this.ProfileMethodStep())
			{
				var viewModelToPageLookup = new Dictionary<Type, Type>();

				// Matches concrete ContentPage subclasses and IDialog implementations.
				foreach (var type in GetTypesFromAssemblies(assemblies, x => x.IsSubclassOf(typeof(Xamarin.Forms.ContentPage)) || x.ImplementsServiceType<Screens.Abstractions.Dialog.IDialog>())
							.Where(x => !x.IsAbstract))
				{
					// Each page is registered twice: under its own type, and as object keyed by
					// its simple name, so it can be resolved from a name string. Pages with the
					// same simple name in different namespaces share that key.
					container.Register(type, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments));
					container.Register(typeof(object), type, made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments), serviceKey: type.Name);

					// Get page -> VM
					var interfaceT = type.GetInterface(typeof(ReactiveUI.IViewFor<>).Name);
					if (interfaceT != null)
					{
						var viewModelMaybe = interfaceT.GetGenericArguments()[0];
						if (viewModelMaybe != null)
						{
							// If two pages view the same view model, the one scanned later
							// overwrites the earlier entry.
							viewModelToPageLookup[viewModelMaybe] = type;
						}
					}
				}

				// The delegate captures the dictionary that was filled above; the singleton
				// provider is built on first resolution.
				container.RegisterDelegate<IVmToViewProvider>(() => new VmToViewProvider(viewModelToPageLookup), Reuse.Singleton);

				// Additional specializations of pages
				container.Register(typeof(object), typeof(BraraRenNavigationPage), made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments), serviceKey: "BaseNavigationPage");
				// Navigation and tab host pages registered under fixed string keys instead of
				// their type names.
				container.Register(typeof(object), typeof(CheckoutNavigationPage), made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments), serviceKey: "CheckoutNavigationPage");
				container.Register(typeof(object), typeof(ActiveScriptListActivationNavigationPage), made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments), serviceKey: "ActiveScriptListActivationNavigationPage");
				container.Register(typeof(object), typeof(BraraRenTabHostPage), made: Made.Of(FactoryMethod.ConstructorWithResolvableArguments), serviceKey: "BraraRenTabHostPage");
				// BraraRenTabHostPage can be resolved both by its type and by the
				// "BraraRenTabHostPage" key.
				container.Register(typeof(BraraRenTabHostPage));
			}
		}

		/// <summary>
		/// The logger is built, assigned to the global Log.Logger, and then registered as an
		/// instance so ILogger can also be injected.
		/// </summary>
		private void AddLogging(IContainer container, IConfiguration configuration)
		{
			using (this.ProfileMethodStep())
			{
				// Serilog docs: https://serilog.net/
				var logger = new LoggerConfiguration()
								.Enrich.FromLogContext();

				// The Seq sink is added only when Seq:Url holds a non-blank value; otherwise the
				// logger has no sink from this code.
				if (string.IsNullOrWhiteSpace(configuration["Seq:Url"]) == false)
				{
					AddSeq(configuration, logger);
				}

				// This instance will be used globally when we need to permanently log something
				// If we want to be dependency injected, then we can resolve from the following line
				Log.Logger = logger.CreateLogger();

				container.RegisterInstance(Log.Logger);
			}
		}

		/// <summary>
		/// Despite its name, this adds Serilog's Debug sink; the template renders lines such as
		/// "[14:03:07 MyType::INF ] message" followed by any exception.
		/// </summary>
		private static void AddConsole(IConfiguration configuration, LoggerConfiguration logConfig)
		{
			logConfig.WriteTo.Debug(
				restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Verbose,
				outputTemplate: "[{Timestamp:HH:mm:ss} {SourceContext}::{Level:u3} ] {Message:lj} {NewLine}{Exception}");
		}

		private static void AddSeq(IConfiguration configuration, LoggerConfiguration logConfig)
		{
			// The API key is read from Seq:ApiKey alongside the server URL.
			logConfig.WriteTo.Seq(
				serverUrl: configuration["Seq:Url"],
				restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Verbose,
				apiKey: configuration["Seq:ApiKey"]);
		}

		/// <summary>
		/// Registers the in-memory log service as a singleton and resolves it at once, so that
		/// instance is created here and cast to ILogEventSink; the cast throws InvalidCastException
		/// if the implementation is not a sink. It returns the extended configuration.
		/// </summary>
		private static LoggerConfiguration AddInMemoryLog(IContainer container, LoggerConfiguration logConfig)
		{
			container.Register<IInMemoryLogService, InMemoryLogService>(reuse: Reuse.Singleton);

			logConfig = logConfig.WriteTo.Sink((Serilog.Core.ILogEventSink)container.Resolve<IInMemoryLogService>());

			return logConfig;
		}

		public void RegisterAuxilliary(IContainer container, List<Assembly> asm)
		{
			using (this.ProfileMethodStep())
			{
				// Assigns a process-wide static serializer rather than a container registration.
				// Property names match case-insensitively, null values are ignored, enums are read
				// and written as strings, and NodaTime types use BCL time zones.
				CoreRegistrations.Serializer = new SystemJsonSerializer
				{
					Options = new System.Text.Json.JsonSerializerOptions
					{
						PropertyNameCaseInsensitive = true,
						IgnoreNullValues = true,
						Converters =
						{
							new System.Text.Json.Serialization.JsonStringEnumConverter(),
							new DashboardElementConverter(),
						}
					}.ConfigureForNodaTime(new NodaTime.TimeZones.DateTimeZoneCache(new NodaTime.TimeZones.BclDateTimeZoneSource())),
				};

				container.Register(typeof(ICache), typeof(Cache), Reuse.Singleton);
				// The delegate always returns the same SystemClock instance, so the transient
				// reuse still yields a single clock.
				container.RegisterDelegate < IClock >(() => NodaTime.SystemClock.Instance);
				container.Register(typeof(LazyEmbeddedContentView), Reuse.Transient, setup: Setup.With(allowDisposableTransient: true));

				// Replaced later by the singleton ISecureStorage in RegisterXamarinEssentials,
				// because that step runs after this one.
				container.Register<ISecureStorage, SecureStorageImplementation>();

				container.Register<IStyles, Styles>(Reuse.Singleton);

				// Each resolution reads the current static instance, not a value captured at
				// registration time.
				container.RegisterDelegate(() => CrossPushNotification.Current);

				container.RegisterDelegate(() => Branch.GetInstance());
			}
		}

		private void RegisterHttp(IContainer container)
		{
			using (this.ProfileMethodStep())
			{
				container.Register<MobileHttpClientHandler>(Reuse.Singleton);
				container.Register<MobileHttpClient>(Reuse.Singleton);
				// An open generic registration: every closed IRefitApiFactory<T> that is requested
				// gets its own singleton RefitApiFactory<T>.
				container.Register(typeof(IRefitApiFactory<>), typeof(RefitApiFactory<>), Reuse.Singleton);

				container.Register(typeof(IIdentityApiFactory<>), typeof(IdentityApiFactory<>), Reuse.Singleton);
				container.Register<IdentityHttpClient>(Reuse.Singleton);
				container.Register<IdentityHttpClientHandler>(Reuse.Singleton);
			}
		}

		/// <summary>
		/// Prism requires certain classes have specific keys registered to them
		/// </summary>
		public void RegisterPrismTypes(IContainer container)
		{
			using (this.ProfileMethodStep())
			{
				// Maps each Prism service interface to the implementation registered for it.
				var prismTypes = new Dictionary<Type, Type>
				{
					[typeof(INavigationService)] = typeof(CustomNavigationService),
					[typeof(IPageBehaviorFactory)] = typeof(PageBehaviorFactory),
					[typeof(IApplicationProvider)] = typeof(ApplicationProvider),
					[typeof(IApplicationStore)] = typeof(ApplicationStore),
					[typeof(IEventAggregator)] = typeof(EventAggregator),
					[typeof(IPageDialogService)] = typeof(PageDialogService),
					[typeof(Prism.Services.Dialogs.IDialogService)] = typeof(Prism.Services.Dialogs.DialogService),
					[typeof(IDeviceService)] = typeof(DeviceService),
					[typeof(Prism.Modularity.IModuleCatalog)] = typeof(Prism.Modularity.ModuleCatalog),
					[typeof(Prism.Modularity.IModuleManager)] = typeof(Prism.Modularity.ModuleManager),
					[typeof(Prism.Modularity.IModuleInitializer)] = typeof(Prism.Modularity.ModuleInitializer),
					[typeof(Prism.AppModel.IKeyboardMapper)] = typeof(Prism.AppModel.KeyboardMapper),
				};

				foreach (var pair in prismTypes)
				{
					// The event aggregator and module catalog are shared singletons; every other
					// Prism type is transient, so each resolution gets a new instance.
					var reuse = pair.Key == typeof(IEventAggregator) || pair.Key == typeof(Prism.Modularity.IModuleCatalog)
						? Reuse.Singleton
						: Reuse.Transient;
					container.Register(pair.Key, pair.Value, reuse);
				}

				// Intentionally not registered as singleton, needed by navigation service
				container.Register(typeof(INavigationService), typeof(CustomNavigationService), serviceKey: "PageNavigationService");
			}
		}
	}
}
