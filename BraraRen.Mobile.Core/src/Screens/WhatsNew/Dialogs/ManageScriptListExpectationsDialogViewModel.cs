/*
 * Gives the dialog its close and continue commands and a one-shot completion that callers can
 * await through Result or Completed. Both commands first await the Dismiss hook, which the dialog
 * view sets on binding. Continue then runs ShowScripts when it is set. Each path completes the
 * shared TaskCompletionSource. Only the continue path also disposes Disposables.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.NewFeatures;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using Prism.Navigation;
using ReactiveMarbles.Core;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Screens.WhatsNew.Dialogs
{
    public class ManageScriptListExpectationsDialogViewModel : RxObject, IRegisterAsSelf
    {
        /// <summary>
        /// TrySetResult is used throughout, so only the first command to finish completes this task
        /// and any later completion is ignored.
        /// </summary>
        private readonly TaskCompletionSource<Unit> _resultCompletionSource = new();
        public Task<Unit> Result => _resultCompletionSource.Task;
        /// <summary>
        /// Exposes the same task as Result, without its value.
        /// </summary>
        public Task Completed => Result;

        public CompositeDisposable Disposables { get; } = new();
        public ReactiveCommand<Unit, Unit> DismissCommand { get; }
        public ReactiveCommand<Unit, Unit> ContinueCommand { get; }


        public Func<Task>? ShowScripts { get; set; }
        public Func<Task>? Dismiss { get; set; }

        public ManageScriptListExpectationsDialogViewModel()
        {
            // With no Dismiss set, the close button only completes Result.
            DismissCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await (Dismiss?.Invoke() ?? Task.CompletedTask);
                _resultCompletionSource.TrySetResult(Unit.Default);
            });
            DismissCommand.WithGlobalExceptionHandler();
            ContinueCommand = ReactiveCommand.CreateFromTask(Continue);
            ContinueCommand.WithGlobalExceptionHandler();
        }

        private async Task Continue(CancellationToken canceller = default)
        {
           
            // The dialog is dismissed before ShowScripts starts navigating.
            await Dismiss();
                
            if (ShowScripts != null)
                await ShowScripts();
            _resultCompletionSource.TrySetResult(Unit.Default);
            // Runs only on the continue path; DismissCommand completes Result without disposing
            // Disposables.
            Dispose();
        }

        private void Dispose()
        {
            Disposables.Dispose();
        }
    }
}
