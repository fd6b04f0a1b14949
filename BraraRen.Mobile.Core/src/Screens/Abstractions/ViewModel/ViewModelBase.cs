/*
 * Base view model for Prism and Xamarin.Forms screens, combining ReactiveUI property notification
 * with Prism navigation and app lifecycle hooks. On initialization it reads optional values from
 * the navigation parameters: a completion callback, a configuration action run against the view
 * model, and a header request. When the screen is navigated to, it can switch tabs and then chain
 * a further navigation. Disposal tears down the shared Disposables collection and completes a task
 * that callers can await. The command factories pass each ReactiveCommand through
 * WithGlobalExceptionHandler before returning it.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Navigation;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using MvvmHelpers;
using MvvmHelpers.Commands;
using ReactiveMarbles.Core;
using ReactiveUI;
using Prism.AppModel;
using Prism.Common;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ViewModel {
	public class ViewModelBase : RxObject, IInitializeAsync, INavigationAware, IDestructible, IApplicationLifecycleAware, IHaveNavigationService, IDisposable, IViewModel {
		/// <summary>
		/// The logger factory stays lazy, so no logger is resolved until Logger is first read.
		/// </summary>
		readonly Lazy<ILogger> _loggerFactory;
		ILogger _logger;

		HeaderRequest _headerRequest;

		protected ILogger Logger
		{
			get {
				if (_logger != null) return _logger;

				// ForContext(GetType()) tags entries with the runtime subclass rather than
				// ViewModelBase, and the result is cached for later calls.
				_logger = _loggerFactory.Value.ForContext(GetType());
				return _logger;
			}
		}
		
		/// <summary>
		/// Completed at the end of Dispose and exposed as Disposal, so other code can wait until
		/// this view model has been torn down.
		/// </summary>
		protected readonly TaskCompletionSource<bool> _disposalCompletion = new TaskCompletionSource<bool>();
		public virtual bool GoBackIsAnimated => true;
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        public ViewModelBase(
	        Lazy<ILogger> loggerFactory,
	        Lazy<INavigationService> navigationServiceFactory
        ) {
	        _loggerFactory = loggerFactory;
	        // Unlike the logger, the navigation service is resolved immediately in the
	        // constructor.
	        NavigationService = navigationServiceFactory.Value;

	        GoBackCommand = new AsyncCommand(GoBackImpl);
	        PopCommand = new AsyncCommand(PopImpl);
        }

        public INavigationService NavigationService { get; }
        public HeaderRequest HeaderRequest
        {
	        get => _headerRequest;
	        set => this.RaiseAndSetIfChanged(ref _headerRequest, value);
        }

        public void Dispose() {
	        // An exception thrown while disposing is logged instead of rethrown, so the completion
	        // below is still signalled.
	        try {
		        Disposables.Dispose();
	        } catch (Exception e) {
		        Logger.Error(e, "An error occurred when disposing {Type}", GetType().Name);
	        }

	        // TrySetResult lets Dispose run more than once without throwing on the already
	        // completed task.
	        _disposalCompletion.TrySetResult(true);
        }

        internal Task Disposal => _disposalCompletion.Task;

        public AsyncCommand GoBackCommand { get; private set; }
        public AsyncCommand PopCommand { get; private set; }


		public virtual async Task InitializeAsync(INavigationParameters parameters) {
			using var _ = this.ProfileMethodStep();

			// Only view models implementing IHaveCompletionAction receive the callback, looked up
			// under the key "OnCompletedAction".
			if (this is IHaveCompletionAction haveCompletionAction) {
				haveCompletionAction.OnCompletedAction = parameters.GetValue<Func<Task>>(nameof(haveCompletionAction.OnCompletedAction));
			}

			// The configuration action is awaited before the header request is applied, so it runs
			// against the view model first.
			if (parameters.HasViewModelConfiguration(out var action)) {
				await action(this);
			}
			if (parameters.HasHeaderRequest(out var request)) {
				HeaderRequest = request;
			}
			Logger.Information("init");
		}

		string _title;
		public string Title
		{
			get => _title;
			set => this.RaiseAndSetIfChanged(ref _title, value);
		}

        public virtual void OnNavigatedFrom(INavigationParameters parameters) {
		}

		/// <summary>
		/// Two optional parameters are handled in order: a tab switch, then a chained navigation
		/// read from the "ThenNavigateTo" key.
		/// </summary>
		public virtual async void OnNavigatedTo(INavigationParameters parameters) {
			if (parameters != null) {
				var request = parameters.GetValue<TabNavigationRequest>(nameof(TabNavigationRequest));
				if (request != null) {
					
					// The returned task is not awaited, so execution continues without waiting for
					// the tab switch.
					NavigationService.SelectSelrefenTabAsync( request.SelectTab, request.Parameters);
				}	
			}
			
		
			if (parameters != null) {
				var navRequest = parameters.GetValue<NavigationRequestDTO>("ThenNavigateTo");
				if (navRequest != null) {
					
					// Waits 100 ms before starting the chained navigation.
					await Task.Delay(TimeSpan.FromSeconds(0.1));
					
					
					// The route is opened modally only when NavigationMethod is Modal, and the
					// navigation is always animated.
					await NavigationService.NavigateAsync(navRequest.Route,navRequest.NavigationParameters.ToNavigationParameters(),navRequest.NavigationMethod == NavigationMethod.Modal,true);
				}	
			}
		}

		public virtual void Destroy() {
		}

		/// <summary>
		/// Pops with modal navigation requested, whereas GoBackImpl goes back non-modally and takes
		/// its animation flag from GoBackIsAnimated.
		/// </summary>
		protected virtual Task PopImpl()
			=> NavigationService.GoBackAsync(new NavigationParameters(), true);

		protected virtual Task GoBackImpl()
			=> NavigationService.GoBackAsync(new NavigationParameters(), false, GoBackIsAnimated);

		bool _userInteractionDisabled;
		/// <summary>
		/// Calls are not counted: after two calls, disposing either token sets
		/// UserInteractionDisabled back to false.
		/// </summary>
		public IDisposable DisableUserInteraction() {
			UserInteractionDisabled = true;
			return new DisposableAction(() => {
				UserInteractionDisabled = false;
			});
		}

		public virtual void OnResume() {
			Logger.Information("OnResume");
        }

        public virtual void OnSleep() {
            Logger.Information("OnSleep");
        }

        public bool UserInteractionDisabled
        {
	        get => _userInteractionDisabled;
	        set => this.RaiseAndSetIfChanged(ref _userInteractionDisabled, value);
        }
        /// <summary>
        /// Every overload builds the command with CreateFromTask and attaches the global exception
        /// handler before returning it.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CreateCommand(Func<CancellationToken, Task> impl, IObservable<bool>? canExecute = null) {
	        var command = ReactiveCommand.CreateFromTask(impl, canExecute);
	        command.WithGlobalExceptionHandler();
	        return command;
        }

        public ReactiveCommand<TParam, Unit> CreateCommand<TParam>(Func<TParam, CancellationToken, Task> impl, IObservable<bool>? canExecute = null) {
	        var command = ReactiveCommand.CreateFromTask(impl, canExecute);
	        command.WithGlobalExceptionHandler();
	        return command;
        }

        public ReactiveCommand<TParam, TResult> CreateCommand<TParam, TResult>(Func<TParam, Task<TResult>> impl, IObservable<bool>? canExecute = null) {
	        var command = ReactiveCommand.CreateFromTask<TParam, TResult>(impl, canExecute);
	        command.WithGlobalExceptionHandler();
	        return command;
        }

        public ReactiveCommand<TParam, TResult> CreateCommand<TParam, TResult>(Func<TParam, CancellationToken, Task<TResult>> impl, IObservable<bool>? canExecute = null) {
	        var command = ReactiveCommand.CreateFromTask<TParam, TResult>(impl, canExecute);
	        command.WithGlobalExceptionHandler();
	        return command;
        }

        INavigationService IHaveNavigationService.NavigationService => NavigationService;
        protected void TryShowToast(string message) {
	        // The toast is shown on the main thread, on the page that PageUtilities resolves from
	        // the application's MainPage.
	        Device.BeginInvokeOnMainThread(async () => {
		        try {
			        var currentPage = PageUtilities.GetCurrentPage(Xamarin.Forms.Application.Current.MainPage);
			        await currentPage.DisplayToastAsync(new ToastOptions() {
				        BackgroundColor = Color.Black.MultiplyAlpha(0.5),
				        CornerRadius = 10,
				        MessageOptions = new MessageOptions() {
					        Font = Font.OfSize("Semibold", 12),
					        Foreground = Color.White,
					        Message = message
				        }
			        });
		        } catch (Exception) {
			        
		        }
	        });
        }
        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool OnNotificationReceived(string category, Dictionary<string, string> data) {
	        return false;
        }
    }
}
