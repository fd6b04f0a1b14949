/*
 * Base view model for Prism dialogs. Its two close commands raise RequestClose, which the dialog
 * host handles by closing the dialog and passing back the optional parameters. The virtual
 * CanCloseDialog, OnDialogOpened and OnDialogClosed hooks let subclasses veto closing or react to
 * the dialog's lifecycle. It also builds ReactiveUI commands that go through a shared exception
 * handler, and it shows short toasts on the UI thread, anchored to a chosen element or to the
 * current page.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using MvvmHelpers.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using ReactiveMarbles.Core;
using ReactiveUI;
using Serilog;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Prism.Common;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog
{
    public abstract class DialogBaseViewModel
        : RxObject, IDialogAware, IViewModel
    {
        /// <summary>
        /// The logger is resolved only on first access, through the Lazy passed to the constructor.
        /// </summary>
        protected ILogger Logger => _loggerFactory.Value;
        private readonly Lazy<ILogger> _loggerFactory;

        public DialogBaseViewModel(Lazy<ILogger> loggerFactory)
        {
            _loggerFactory = loggerFactory;

            CloseCommand =
                new DelegateCommand(() =>
                {
                    // If nothing has subscribed, as when the view model is used outside a dialog
                    // host, the null-conditional call does nothing. A plain close passes null
                    // parameters.
                    RequestClose?.Invoke(null);
                });

            CloseWithParametersCommand =
                new DelegateCommand<IDialogParameters>((ps) =>
                {
                    RequestClose?.Invoke(ps);
                });
        }

        public DelegateCommand CloseCommand { get; }

        public DelegateCommand<IDialogParameters> CloseWithParametersCommand { get; }

        public event Action<IDialogParameters> RequestClose;

        /// <summary>
        /// Returning true lets every close request through. Subclasses override this to refuse
        /// closing.
        /// </summary>
        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
        }

        public bool GoBackIsAnimated { get; }
        public INavigationService NavigationService { get; }
        public AsyncCommand PopCommand { get; }
        public AsyncCommand GoBackCommand { get; }
        public CompositeDisposable Disposables { get; }
        public string Title { get; set; }
        public bool UserInteractionDisabled { get; set; }
        public HeaderRequest HeaderRequest { get; set; }

        /// <summary>
        /// The delegate receives a cancellation token from ReactiveUI. A null canExecute leaves the
        /// command always enabled, and the exception-handler extension is applied before the
        /// command is returned.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CreateCommand(Func<CancellationToken, Task> impl, IObservable<bool> canExecute = null)
        {
            var command = ReactiveCommand.CreateFromTask(impl, canExecute);
            command.WithGlobalExceptionHandler();
            return command;
        }

        protected async void TryShowToast(string message)
        {
            // The toast touches UI elements, so the work is queued on the main thread. Because it
            // is only queued, the method returns before the toast appears.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                // Any exception thrown while finding the page or starting the toast is caught and
                // dropped, so a failed toast never reaches the caller.
                try
                {
                    // A set ToastAnchor takes precedence over the page that Prism reports as
                    // current under the application's main page.
                    var currentPage = ToastAnchor ?? PageUtilities.GetCurrentPage(Xamarin.Forms.Application.Current.MainPage);

                    // The toast has a 10-unit corner radius, black at half alpha as background,
                    // and white 12-point semibold text.
                    ToastOptions options = new ToastOptions
                    {
                        CornerRadius = 10,
                        BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                        MessageOptions = new MessageOptions
                        {
                            Font = Xamarin.Forms.Font.OfSize("Semibold", 12),
                            Foreground = Color.White,
                            Message = message
                        }
                    };

                    currentPage.DisplayToastAsync(options).FireAndForgetSafeAsync();
                }
                catch (Exception)
                {
                }
            });
        }

        public VisualElement ToastAnchor { get; set; }
    }
}
