/*
 * Holds the commands the manage dialog's labels trigger, plus three delegate hooks the owner fills
 * in. Every command awaits Dismiss first, then its optional navigation or unlink hook, and finally
 * disposes Disposables. DismissCommand skips a null Dismiss, but the other two commands call it
 * directly, so it has to be set beforehand; the view does this on binding.
 */
namespace BraraRen.Mobile.Core.Screens.ActiveScriptList.Dialogs.Base;

public class ManageScriptListDialogViewModel : RxObject, IRegisterAsSelf
{
    public CompositeDisposable Disposables { get; } = new();

    public ReactiveCommand<Unit, Unit> DismissCommand { get; }
    public ReactiveCommand<Unit, Unit> ContinueToScriptListCommand { get; }
    public ReactiveCommand<Unit, Unit> ContinueToUnlinkCommand { get; }

    public Func<Task>? NavigateToScriptListCommand { get; set; }
    public Func<Task>? UnlinkCommand { get; set; }
    public Func<Task>? Dismiss { get; set; }

    public ManageScriptListDialogViewModel()
    {
        DismissCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            if (Dismiss is not null)
                await Dismiss();

            Dispose();
        });
        DismissCommand.WithGlobalExceptionHandler<ReactiveCommand<Unit, Unit>>();

        ContinueToScriptListCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            await Dismiss!();

            if(NavigateToScriptListCommand is not null)
                await NavigateToScriptListCommand();

            Dispose();
        });

        ContinueToUnlinkCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            await Dismiss!();

            if(UnlinkCommand is not null)
                await UnlinkCommand();

            Dispose();
        });
    }

    /// <summary>
    /// Disposes the shared collection, so anything added to Disposables ends when any one command
    /// finishes.
    /// </summary>
    private void Dispose()
    {
        this.Disposables.Dispose();
    }
}
