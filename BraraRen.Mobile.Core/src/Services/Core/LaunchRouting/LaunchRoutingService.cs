/*
 * Chooses the page the app opens on and runs a 15-minute inactivity timer.
 * DetermineLaunchDestination checks in a fixed order: login, the onboarding flag in secure
 * storage, PIN state and a pending mandatory update. It then redeems stashed go-codes, uses any
 * stored navigation request, and otherwise falls back to the landing page. The mandatory update
 * and the navigation request are stored by their setters and cleared when they produce a
 * destination. The timer is stopped at the start of each determination and restarted only once the
 * gating checks pass. When it fires, it clears the PIN authentication time and emits on
 * InactivityDetected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BraraRen.DTO.AppVersion;
using BraraRen.DTO.Navigation;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.GoCodeService;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting.Models;
using BraraRen.Mobile.Core.Services.Core.Pin;
using BraraRen.Mobile.Core.Services.User;
using Serilog;
using StackExchange.Profiling;
using Timer = System.Timers.Timer;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Services.Core.LaunchRouting
{
    public class LaunchRoutingService : ServiceBase<LaunchRoutingService>,  ILaunchRoutingService
    {
        /// <summary>
        /// Guards the first-launch auth reset so it runs once per service instance.
        /// </summary>
        private bool _didResetForFirstEverLaunch;
        private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
        private readonly Lazy<ISecureStorage> _secureStorageFactory;
        private readonly Lazy<IVersionTracking> _versionTrackingFactory;
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IGoCodeService> _goCodeService;

        protected IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
        protected ISecureStorage SecureStorage => _secureStorageFactory.Value;
        protected IVersionTracking VersionTracking => _versionTrackingFactory.Value;
        public IUserService UserService => _userService.Value;
        public IGoCodeService GoCodeService => _goCodeService.Value;

        public bool AlreadyLaunched { get; set; }

        /// <summary>
        /// One-shot request; it is set to null when it is turned into a destination.
        /// </summary>
        private NavigationRequestDTO _launchRoutingRequest;

        /// <summary>
        /// Stays true while the user is stopped by the login, onboarding, PIN or update checks,
        /// because the request is consumed only after those pass.
        /// </summary>
        public bool RouteExecutionPending => _launchRoutingRequest != null;
        /// <summary>
        /// Set by SetMandatoryUpdate. It is cleared only when it routes to the update page.
        /// </summary>
        private AppVersionStatusSummaryDTO _mandatoryUpdate;


        public DateTimeOffset? PinEnteredAt { get; set; }

        /// <summary>
        /// AutoReset false makes the timer fire once per start, after 900000 ms.
        /// </summary>
        private readonly Timer _inactivityTimer = new Timer(TimeSpan.FromMinutes(15).TotalMilliseconds){ AutoReset = false };
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so subscribers receive this
        /// on that thread.
        /// </summary>
        private readonly Subject<Unit> _inactivityDetected = new Subject<Unit>();
        public IObservable<Unit> InactivityDetected => _inactivityDetected.AsObservable();

        public LaunchRoutingService(
            Lazy<ILogger> loggerFactory,
            Lazy<IAuthenticationService> authenticationServiceFactory,
            Lazy<ISecureStorage> secureStorageFactory,
            Lazy<IVersionTracking> versionTrackingFactory,
            Lazy<IUserService> userService,
            Lazy<IGoCodeService> goCodeService)
            : base(loggerFactory)
        {
            _authenticationServiceFactory = authenticationServiceFactory;
            _secureStorageFactory = secureStorageFactory;
            _versionTrackingFactory = versionTrackingFactory;
            _userService = userService;
            _goCodeService = goCodeService;

            // Clearing LastAuthenticationTime makes the next determination route to EnterPinPage
            // whenever a PIN is set.
            _inactivityTimer.Elapsed += (_, _) =>
            {
                Logger.Debug("Inactivity timer elapsed");
                StaticPinService.LastAuthenticationTime = null;
                _inactivityDetected.OnNext(Unit.Default);
            };
        }

        private void StartTrackingInactivity()
        {
            Logger.Debug("Starting inactivity timer");
            _inactivityTimer.Enabled = true;
            _inactivityTimer.Start();
        }

        private void StopTrackingInactivity()
        {
            Logger.Debug("Stopping inactivity timer");
            _inactivityTimer.Enabled = false;
            _inactivityTimer.Stop();
        }

        /// <summary>
        /// Only a running timer is restarted, so activity before the gating checks pass does not
        /// start tracking. Stop then Start begins a full new 15-minute interval.
        /// </summary>
        public void ResetInactivityTimer()
        {
            if (_inactivityTimer.Enabled)
            {
                Logger.Debug("Resetting inactivity timer");
                StopTrackingInactivity();
                StartTrackingInactivity();
            }
            else
            {
                Logger.Debug("Inactivity timer not running, not resetting");
            }
        }

        public void SetLaunchRoutingRequest(NavigationRequestDTO request, bool mustBeLoggedIn = true)
        {
            // Replaces any earlier request, so only the latest one is routed to.
            _launchRoutingRequest = request;
        }

        public LaunchDestination DetermineLaunchDestinationSync(LaunchContext context)
        {
            // Blocks the calling thread until the async work finishes on the thread pool. Failures
            // surface wrapped in an AggregateException from Result.
            return Task.Run(async () => await DetermineLaunchDestination(context)).Result;
        }

        
        /// <summary>
        /// Determines the destination to launch the user to.
        /// </summary>
        /// <param name="context">Contextual information about the launch</param>
        public async Task<LaunchDestination> DetermineLaunchDestination(LaunchContext context = null)
        {
            // The using declaration keeps the profiling step open for the whole method.
            using var _ = MiniProfiler.Current.ProfileMethodStep();

            // Runs first so that a first-ever launch resets authentication before the login check
            // reads it.
            await SetVersionTracking();

            // Keeps the timer from firing while the user is on the login, onboarding, PIN or
            // update pages.
            StopTrackingInactivity();

            // First check if we are logged in; if not, we will go to the Welcome page immediately and onboarding
            // will be taken care of then
            if (!await AuthenticationService.IsLoggedIn(true))
            {
                return LaunchDestination.ForAbsoluteRoute("FirstLaunchPage");
            }

            // Next, check if we need to onboard; we should only route the user to Onboarding once
            if (!await SecureStorage.GetOrDefault<bool>("user.onboarding.completed"))
            {
                return LaunchDestination.ForAbsoluteRoute("OnboardingPage");
            }

            // Next, check the pin state if they have a pin; if it's out of time, they will need to enter the pin
            if (StaticPinService.IsPinSet() && StaticPinService.LastAuthenticationTime == null)
            {
                return LaunchDestination.ForAbsoluteRoute("EnterPinPage");
            }

            // Next, check if we have a mandatory upgrade notice; if so, show the upgrade page
            if (_mandatoryUpdate is {MandatoryUpdateAvailable: true})
            {
                var mandatoryAlert = _mandatoryUpdate.MandatoryAlert;
                if (mandatoryAlert != null)
                {
                    // Cleared before returning, so one SetMandatoryUpdate call shows the update
                    // page once.
                    _mandatoryUpdate = null;
                    return LaunchDestination.ForAbsoluteRoute("MandatoryUpdatePage",
                        ps: new Dictionary<string, object> { { "Alert", mandatoryAlert } });
                }
            }

            // Next, redeem any go-codes that were stashed before launch
            try
            {
                // Take with no kind drains every stashed code, whatever its kind. Redemptions are
                // not awaited, so the catch sees only exceptions thrown before each call returns.
                while (GoCodeService.Take() is { } goCode)
                {
                    ToastInDev($"Redeeming go-code {goCode}");
                    // The code is sent in its "KIND-CODE" form from ToString.
                    UserService.RedeemToken(new RedeemTokenRequestDTO { Code = goCode.ToString(), Origin = goCode.Origin }, default).FireAndForgetSafeAsync();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to redeem stashed go-codes");
            }

            // Reached only after every gating check has passed.
            StartTrackingInactivity();
            
            // Lastly, check if we have a launch-routing request; if so, we will route to that instead
            // of the default destination
            if (_launchRoutingRequest != null)
            {
                return GetDestinationForLaunchRoutingRequestAndClear(_launchRoutingRequest);
            }

            return LaunchDestination.ForAbsoluteRoute("LaunchLandingPage");
        }

        private async ValueTask SetVersionTracking()
        {
            VersionTracking.Track();

            // IsFirstLaunchEver stays true for the whole first run, so the flag stops repeated
            // resets on later determinations.
            if (!_didResetForFirstEverLaunch && VersionTracking is { } vt && vt.IsFirstLaunchEver)
            {
                await AuthenticationService.Reset();
                _didResetForFirstEverLaunch = true;
            }
        }

        /// <summary>
        /// Creates a LaunchDestination instance for a NavigationRequestDTO and clears it from storage
        /// </summary>
        /// <param name="request">The LaunchRoutingRequestDTO</param>
        private LaunchDestination GetDestinationForLaunchRoutingRequestAndClear(NavigationRequestDTO request)
        {
            var path = request.Route;
            var noNav = !request.EmbedInNavigationController;
            // NavigationParameters of any type other than Dictionary becomes an empty dictionary.
            var ps = request.NavigationParameters as Dictionary<string, object> ?? new Dictionary<string, object>();
            _launchRoutingRequest = null;
            return LaunchDestination.ForAbsoluteRoute(path, noNav, ps);
        }

        [SuppressMessage("ReSharper", "UseDeconstruction", Justification = "we need to check for null")]
        public Task SetMandatoryUpdate(AppVersionStatusSummaryDTO? status)
        {
            // Passing null clears any pending update.
            _mandatoryUpdate = status;
            return Task.CompletedTask;
        }

        private void ToastInDev(string message)
        {
            // Shows a toast only in development builds.
            if (App.IsDevelopmentBuild) RxExtensions.TryShowToast(message);
        }
    }
}
