using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Common;
using Sentry;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Extensions
{
    public static class RxExtensions
    {
        /// <summary>
        /// Postpones evaluation of observables based on a delay time and preempts them if another one
        /// comes along before it is finished.
        /// </summary>
        public static IObservable<T> ThrottleToUI<T>(this IObservable<T> obs, Func<T, TimeSpan> throttleSelector)
        {
            // Each value waits its own delay; Switch drops a pending value when a newer one
            // arrives, so only a value that outlasts its delay is emitted.
            return obs
                .Select(x => Observable.StartAsync(async () =>
                   {
                       await Task.Delay(throttleSelector(x));

                       return x;
                   }))
                .Switch()
                .ObserveOn(SynchronizationContext.Current);
        }

        /// <summary>
        /// Runs the task for each value only after the previous value's task has finished, and
        /// starts each one on the given context (a finished task's completion arrives on a pool
        /// thread, which would otherwise start the next one there).
        /// </summary>
        public static IObservable<TResult> SelectInTurn<T, TResult>(this IObservable<T> obs, Func<T, Task<TResult>> selector, SynchronizationContext context) =>
            obs.Select(x => Observable.FromAsync(() => selector(x)).ObserveOn(context)).Concat();

        public static void TryShowToast(this string message, TimeSpan? duration = null)
        {
            // Always marshals to the main thread, so it can be called from background threads and
            // returns before the toast is shown.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var page = PageUtilities.GetCurrentPage(Xamarin.Forms.Application.Current.MainPage);
                    
                    var toastOptions = new ToastOptions
                    {
                        Duration = duration ?? ToastOptions.DefaultDuration,
                        CornerRadius = 10,
                        BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                        MessageOptions = new MessageOptions
                        {
                            Font = Font.OfSize("Semibold", 12),
                            Foreground = Color.White,
                            Message = message
                        }
                    };

                    // The DisplayToastAsync override isn't playing nice with the themed app, need to specify to use the default
                    await page.DisplayToastAsync(toastOptions);
                }
                catch (Exception)
                {
                    // noop: trying to show toast is optional anyway, it shouldn't break the program
                }
            });
        }

        /// <summary>
        /// Sends every failure of the command to HandleCommandException (a toast and a Sentry
        /// warning); with that subscriber ReactiveUI does not rethrow it. Returns the command.
        /// </summary>
        public static TCommand WithGlobalExceptionHandler<TCommand>(this TCommand command)
            where TCommand : ReactiveUI.IHandleObservableErrors
        {
            command.ThrownExceptions.Subscribe(HandleCommandException);
            return command;
        }

        /// <summary>
        /// A timeout gets the network message, a development build gets the full exception text,
        /// and anything else gets a generic message; all three still report to Sentry as a warning.
        /// </summary>
        private static void HandleCommandException(Exception x)
        {
            // Matches on message text, so a timeout whose message wording differs falls into the
            // generic branch.
            if (x is HttpRequestException req && req.Message.Contains("timed out"))
            {
                TryShowToast("A network error occurred. Make sure you are connected to Wi-Fi or your mobile network.");
            }
            else if (App.IsDevelopmentBuild)
            {
                TryShowToast(x.ToString());
            }
            else
            {
                TryShowToast("An unexpected error occurred. Please try again later.");
            }
            
            SentrySdk.CaptureEvent(new SentryEvent(x) { Level = SentryLevel.Warning });
        }
    }
}
