/*
 * Gives the dialog view a cancel command that awaits the Dismiss delegate the view assigns when
 * bound, then disposes the Disposables collection.
 */
using BraraRen.Mobile.Core.Extensions;
using ReactiveMarbles.Core;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Choice
{
    public class NoAvailableRepeatsViewModel : RxObject
    {
        public ReactiveCommand<Unit, Unit> CancelCommand { get; }
        public CompositeDisposable Disposables { get; } = new();


        public NoAvailableRepeatsViewModel()
        {
            CancelCommand = ReactiveCommand.CreateFromTask(Cancel);
            // Exceptions from Cancel go to the shared global handler rather than ending the
            // command.
            CancelCommand.WithGlobalExceptionHandler();

        }

        void Dispose()
        {
            Disposables.Dispose();
        }

        public async Task Cancel()
        {
            await Dismiss();
            // Runs only after Dismiss completes, so a throwing Dismiss leaves the disposables
            // undisposed.
            Dispose();
        }

        public Func<Task> Dismiss { get; set; }
    }
}
