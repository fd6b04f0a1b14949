/*
 * Backs a dialog whose ContinueCommand awaits the host-supplied Dismiss delegate, then completes
 * Result and disposes Disposables. Completed is the same task as Result, so callers may await
 * either. Dismiss must be set before the command runs.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services;
using NodaTime;
using ReactiveMarbles.Core;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Weight.Dialogs.WaistMeasurement
{
    public class HowToMeasureWaistDialogViewModel : RxObject, IRegisterAsSelf
    {
        /// <summary>
        /// Result is completed by Continue once the dialog has been dismissed, so callers awaiting
        /// Result or Completed resume after the dialog closes.
        /// </summary>
        public Task<Unit> Result => _resultCompletionSource.Task;
        public Task Completed => Result;

        public ReactiveCommand<Unit, Unit> ContinueCommand { get; }

        public Func<Task> Dismiss { get; set; }

        public CompositeDisposable Disposables { get; } = new();
        
        private readonly TaskCompletionSource<Unit> _resultCompletionSource = new();

        public HowToMeasureWaistDialogViewModel()
        {
            ContinueCommand = ReactiveCommand.CreateFromTask(Continue);
            // Exceptions thrown by Continue are routed to the global handler instead of being
            // raised on the command's observable.
            ContinueCommand.WithGlobalExceptionHandler();
        }

        private async Task Continue(CancellationToken canceller = default)
        {
            // If Dismiss throws, the steps after it are skipped and Result stays incomplete.
            await Dismiss();
            // TrySetResult, unlike SetResult, does not throw when Result is already complete, so a
            // repeated Continue leaves it unchanged.
            _resultCompletionSource.TrySetResult(Unit.Default);
            Dispose();
        }
        private void Dispose() => Disposables.Dispose();
    }
}
