/*
 * Starts the Prism app on a DryIoc container passed to the constructor, then chooses a launch
 * route and navigates to it. CreateContainerExtension wraps that container and resolves the
 * logger, the lifecycle notifier and the lazy routing and lifecycle services, which later handlers
 * use. OnInitialized sets the development flag, applies styles, starts the startup actions,
 * navigates, completes Launched and watches for inactivity, which runs the routing again. Sleep
 * and resume are recorded, and resume also runs lifecycle actions.
 */
namespace BraraRen.Mobile.Core;

public partial class App : PrismApplication
{
    public IContainer Container;
    public ILogger? Logger;

    /// <summary>
    /// Resolved as Lazy, so each service is built on first use through its property rather than
    /// during container setup.
    /// </summary>
    Lazy<ILaunchRoutingService> _launchRoutingServiceFactory;
    Lazy<ILifecycleActionsService> _lifecycleActionsServiceFactory;

    public ILifecycleNotifier? LifecycleRecorder;

    public static bool IsDevelopmentBuild { get; set; }
    public static bool IsUnderTestRunner { get; set; }

    protected ILaunchRoutingService LaunchRoutingService => _launchRoutingServiceFactory.Value;
    protected ILifecycleActionsService LifecycleActionsService => _lifecycleActionsServiceFactory.Value;

    /// <summary>
    /// Completes once the first navigation has finished; TrySetResult does not throw if it is ever
    /// completed twice.
    /// </summary>
    readonly TaskCompletionSource<bool> _launchedCompletion = new();
    public Task Launched => _launchedCompletion.Task;

    public IContainerExtension? Extension { get; set; }

    protected override IContainerExtension CreateContainerExtension()
    {
        using var _ = this.ProfileMethodStep();

        // Returns the cached extension, so the setup below runs at most once.
        if (Extension is not null) { return Extension; }

        try
        {
            // Container is assigned only after the base constructor has run, so while the field is
            // still null the container is read from the initialiser.
            Container ??= (((EmptyPlatformInitialiser) PlatformInitializer)).Container;

            Extension = new DryIocContainerExtension(Container);

            Logger = Container.Resolve<ILogger>()
                .ForContext(GetType());

           LifecycleRecorder = Container.Resolve<ILifecycleNotifier>();

          _launchRoutingServiceFactory = Container.Resolve<Lazy<ILaunchRoutingService>>();
          _lifecycleActionsServiceFactory = Container.Resolve<Lazy<ILifecycleActionsService>>();
          Logger.Information("Container built");
        }
        catch (InvalidOperationException)
        {
            // If resolution throws InvalidOperationException, Prism's current locator is used
            // instead.
            Extension = ContainerLocator.Current;
        }

        return Extension;
    }

    public App(IContainer container)
        : base(new EmptyPlatformInitialiser(container))
    {
        using var _ = this.ProfileMethodStep();
        Container = container;

        PrintResources();
    }

    protected override async void OnInitialized()
    {
        using var _ = this.ProfileMethodStep();

        // True only when App:Environment equals "dev" in any letter case; a missing key gives
        // false.
        IsDevelopmentBuild = string.Equals(Container.Resolve<IConfiguration>()["App:Environment"], "dev", StringComparison.InvariantCultureIgnoreCase);

        //Hack to disable auto scrolling within scrollview https://stackoverflow.com/questions/40443990/disabling-automatic-scrolling-in-xamarin-forms-scrollview
        Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application
            .SetHandleControlUpdatesOnMainThread(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

        // Replaces the whole resource dictionary with the implicit styles.
        Xamarin.Forms.Application.Current!.Resources = Container.Resolve<IStyles>().Implicit;

        // Not awaited, so the startup actions run alongside launch navigation.
        this.LifecycleActionsService.PerformActionsForLifecycleEvent(LifecycleEventKind.Startup).FireAndForgetSafeAsync();

        var launchDestination = LaunchRoutingService.DetermineLaunchDestinationSync(new LaunchContext());

        Logger!.Information($"Will navigate to {launchDestination.LaunchRoute} for app launch");

        await NavigationService.NavigateAsync(launchDestination.LaunchRoute, launchDestination.PrismParameters);

        // Set only after navigation completes, so later routing runs can tell a relaunch from the
        // first launch.
        LaunchRoutingService.AlreadyLaunched = true;

        _launchedCompletion.TrySetResult(true);

        WatchForInactivity();
    }

    protected override void RegisterRequiredTypes(IContainerRegistry containerRegistry)
    {
        Logger!.Information("RegisterRequiredTypes Called");

        // Makes IContainerExtension resolve to Prism's container extension.
        containerRegistry.RegisterInstance(typeof(IContainerExtension), base.Container);
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        Logger!.Information("RegisterTypes Called");
    }

    protected void PrintResources()
    {
        using var _ = this.ProfileMethodStep();
        var thisAssembly = GetType().Assembly;

        // ReSharper disable once UnusedVariable
        foreach (var res in thisAssembly.GetManifestResourceNames())
        {
        }
    }

    protected override async void OnAppLinkRequestReceived(Uri uri)
    {
        await (Container.Resolve<IDeepLinkHandler>()).HandleUrl("direct", uri);
    }

    /// <summary>
    /// Restarts the inactivity countdown whenever the user interacts.
    /// </summary>
    public void OnInteraction()
    {
        LaunchRoutingService.ResetInactivityTimer();
    }

    void WatchForInactivity()
    {
        // The synchronization context is captured when subscribing, so each inactivity signal
        // navigates on that context.
        LaunchRoutingService.InactivityDetected
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(_ =>
            {
                var launchDestination =
                    LaunchRoutingService.DetermineLaunchDestinationSync(new LaunchContext());

                NavigationService.NavigateAsync(launchDestination.LaunchRoute, launchDestination.PrismParameters);
            });
    }

    protected override void OnSleep()
    {
        base.OnSleep();
        // Null-conditional because the recorder is set only when container setup succeeds.
        LifecycleRecorder?.RecordSuspend();
    }

    protected override void OnResume()
    {
        base.OnResume();

        LifecycleRecorder?.RecordResume();

        this.LifecycleActionsService.PerformActionsForLifecycleEvent(LifecycleEventKind.Resume).FireAndForgetSafeAsync();
    }

}
