/*
 * Base view model for Prism and Xamarin.Forms screens that joins navigation lifecycle callbacks,
 * lazy logging, back-navigation commands and teardown. Prism calls InitializeAsync with the
 * navigation parameters, which may attach a completion callback, run a configuration delegate
 * against this instance and set the header request; OnNavigatedTo then handles a follow-up tab
 * selection or chained navigation. Subclasses add subscriptions to Disposables, which Dispose
 * tears down before completing the Disposal task. CreateCommand builds ReactiveUI commands whose
 * thrown exceptions surface as a toast shown on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using MvvmHelpers.Commands;
using BraraRen.DTO.Navigation;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using Prism.AppModel;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ViewModel
{
    [ObservableObject]
    public partial class ObservableViewModelBase : IInitializeAsync, INavigationAware, IDestructible, IApplicationLifecycleAware, IHaveNavigationService, IDisposable, IViewModel
    {
        /// <summary>
        /// Its Value is read only on first Logger access, so constructing a view model does not
        /// create the logger.
        /// </summary>
        private readonly Lazy<ILogger> _loggerFactory;
        private ILogger _logger;

        /// <summary>
        /// Only GoBackImpl reads this; subclasses override it to change animation for GoBackCommand
        /// alone.
        /// </summary>
        public virtual bool GoBackIsAnimated => true;

        public INavigationService NavigationService { get; }

        /// <summary>
        /// The ObservableProperty attributes generate public Title, UserInteractionDisabled and
        /// HeaderRequest properties that raise change notifications.
        /// </summary>
        [ObservableProperty] private string _title;
        [ObservableProperty] private bool _userInteractionDisabled;
        [ObservableProperty] private HeaderRequest _headerRequest;

        /// <summary>
        /// Caches a logger tagged with the runtime subclass type, so log entries name the derived
        /// view model rather than this base class.
        /// </summary>
        protected ILogger Logger
        {
            get
            {
                if (this._logger != null)
                {
                    return this._logger;
                }

                this._logger = this._loggerFactory.Value.ForContext(this.GetType());

                return this._logger;
            }
        }

        public AsyncCommand PopCommand { get; private set; }
        public AsyncCommand GoBackCommand { get; private set; }

        /// <summary>
        /// Derived classes register their subscriptions here so a single Dispose call releases them
        /// all.
        /// </summary>
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();
        /// <summary>
        /// Completed by Dispose and exposed through Disposal so other code can await this view
        /// model's teardown.
        /// </summary>
        protected readonly TaskCompletionSource<bool> _disposalCompletion = new TaskCompletionSource<bool>();

        public ObservableViewModelBase(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory)
        {
            this._loggerFactory = loggerFactory;
            
            // Unlike the logger, the navigation service is resolved eagerly because both commands
            // below depend on it.
            NavigationService = navigationServiceFactory.Value;
            
            GoBackCommand = new AsyncCommand(GoBackImpl);
            PopCommand = new AsyncCommand(PopImpl);
        }

        public void Dispose()
        {
            try
            {
                // A failure while disposing is logged rather than rethrown, so the completion
                // below still runs.
                Disposables.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when disposing {Type}", this.GetType().Name);
            }

            // TrySetResult does not throw if Dispose runs again after the task is already
            // complete.
            _disposalCompletion.TrySetResult(true);
        }

        internal Task Disposal => _disposalCompletion.Task;

        public virtual async Task InitializeAsync(INavigationParameters parameters)
        {
            using var _ = this.ProfileMethodStep();
            // Only view models implementing IHaveCompletionAction get the callback; they receive
            // whatever the parameters hold under "OnCompletedAction".
            if (this is IHaveCompletionAction haveCompletion)
            {
                haveCompletion.OnCompletedAction = parameters.GetValue<Func<Task>>("OnCompletedAction");
            }

            // The configuration delegate is awaited before the header is applied and "init" is
            // logged, so it runs while initialization is still in progress.
            if (parameters.HasViewModelConfiguration(out var configuration))
            {
                await configuration(this);
            }
            
            if (parameters.HasHeaderRequest(out var headerRequest))
            {
                HeaderRequest = headerRequest;
            }
            
            Logger.Information("init");
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public virtual async void OnNavigatedTo(INavigationParameters parameters)
        {
            // A TabNavigationRequest switches tabs, passing along its own parameters.
            if (parameters is not null && parameters.GetValue<TabNavigationRequest>("TabNavigationRequest") is { } tab )
            {
                NavigationService.SelectSelrefenTabAsync(tab.SelectTab, tab.Parameters);
            }

            if (parameters is not null && parameters.GetValue<NavigationRequestDTO>("ThenNavigateTo") is { } navRequest)
            {
                // NOTE: giving this some time to catch up with the navigated from/to
                await Task.Delay(TimeSpan.FromSeconds(0.1));
                // The route is opened modally only when the request's NavigationMethod is Modal;
                // its DTO parameters are converted to Prism navigation parameters first.
                await NavigationService.NavigateAsync(navRequest.Route, navRequest.NavigationParameters.ToNavigationParameters(), navRequest.NavigationMethod == NavigationMethod.Modal, true);
            }
        }

        public virtual void Destroy()
        {
        }

        protected virtual Task PopImpl()
        {
            return NavigationService.GoBackAsync(new NavigationParameters(), true);
        }

        protected virtual Task GoBackImpl()
        {
            return NavigationService.GoBackAsync(new NavigationParameters(), useModalNavigation: false, animated: GoBackIsAnimated);
        }

        /// <summary>
        /// Intended for a using block; disposing the result resets the flag. Because it is a plain
        /// boolean, with nested scopes the first one disposed re-enables interaction.
        /// </summary>
        public IDisposable DisableUserInteraction()
        {
            UserInteractionDisabled = true;

            return new DisposableAction(() => UserInteractionDisabled = false);
        }

        public virtual void OnResume()
        {
            Logger.Information("OnResume");
        }

        public virtual void OnSleep()
        {
            Logger.Information("OnSleep");
        }

        public ReactiveCommand<Unit, Unit> CreateCommand(Func<CancellationToken, Task> impl, IObservable<bool> canExecute = null)
        {
            // A null canExecute leaves the command always executable; exceptions from impl are
            // delivered through ThrownExceptions.
            var command = ReactiveCommand.CreateFromTask(impl, canExecute);

            command.ThrownExceptions.Subscribe(x =>
            {
                // Development builds show the full exception text; other builds show a generic
                // message.
                TryShowToast(App.IsDevelopmentBuild ? x.ToString() : "An unexpected error occurred. Please try again later.");
            });

            return command;
        }

        INavigationService IHaveNavigationService.NavigationService => NavigationService;

        /// <summary>
        /// Marshals to the UI thread; any exception while finding the current page or building the
        /// toast is discarded, so reporting an error cannot throw itself.
        /// </summary>
        private async void TryShowToast(string message)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var currentPage = PageUtilities.GetCurrentPage(Application.Current.MainPage);
                    
                    // The toast task is discarded, so the callback returns without waiting for the
                    // toast to close.
                    _ = currentPage.DisplayToastAsync(new ToastOptions
                    {
                        CornerRadius = new Thickness(10),
                        BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                        MessageOptions = new MessageOptions
                        {
                            Font = Font.OfSize("Semibold", 12),
                            Foreground = Color.White,
                            Message = message,
                        }
                    });
                }
                catch (Exception)
                {
                }
            });
        }
        
        /// <summary>
        /// The base returns false for every category and data; subclasses override it to react to
        /// notifications.
        /// </summary>
        public virtual bool OnNotificationReceived(string category, Dictionary<string, string> data)
        {
            return false;
        }
    }
}
