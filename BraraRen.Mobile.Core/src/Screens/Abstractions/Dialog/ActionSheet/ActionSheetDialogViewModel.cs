/*
 * Holds an action sheet's configuration and exposes the user's choice as a task.
 * SelectActionCommand records the chosen action, while CancelCommand records null. Both then await
 * the Dismiss callback supplied by the view and dispose Disposables. Dismiss must be assigned
 * before either command runs, and only the first recorded result reaches Result.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Container.Markers;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using ReactiveMarbles.Core;


namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.ActionSheet;

public class ActionSheetDialogViewModel : RxObject, IRegisterAsSelf
{
    /// <summary>
    /// One completion source per view model; TrySetResult makes the first outcome final, and later
    /// attempts are ignored.
    /// </summary>
    private readonly TaskCompletionSource<ActionSheetAction> _resultCompletionSource = new();

    
    public Task<ActionSheetAction> Result =>
        _resultCompletionSource.Task;
    /// <summary>
    /// The same task as Result, typed as a plain Task for callers that only need to wait for the
    /// sheet to finish.
    /// </summary>
    public Task Completed => 
        Result;
    
    
    
    private ActionSheetConfig _configuration;

    public CompositeDisposable Disposables { get; } = new();

    public ActionSheetDialogViewModel(ActionSheetConfig config)
    {
        Configuration = config;
        
        SelectActionCommand = ReactiveCommand.CreateFromTask<ActionSheetAction>(SelectOption);
        SelectActionCommand.WithGlobalExceptionHandler();
        CancelCommand = ReactiveCommand.CreateFromTask(Cancel);
        CancelCommand.WithGlobalExceptionHandler();
    }

    public void SetResult(ActionSheetAction ret)
    {
        _resultCompletionSource.TrySetResult(ret);
    }
    

    public void SetCancelled()
    {
        // Cancellation completes Result with null rather than a cancelled task, so awaiting Result
        // does not throw when the user cancels.
        _resultCompletionSource.TrySetResult(null);
    }

    /// <summary>
    /// Order matters: the result is set first, then the dialog is dismissed, then Disposables is
    /// disposed.
    /// </summary>
    public async Task Cancel()
    {
        SetCancelled();
        await Dismiss();
        Dispose();
    }

    /// <summary>
    /// The chosen option is published before dismissal, so anyone awaiting Result sees it even
    /// while the close animation runs.
    /// </summary>
    public async Task SelectOption(ActionSheetAction option, CancellationToken arg)
    {
        SetResult(option);
        await Dismiss();
        Dispose();
    }

    private void Dispose()
    {
        Disposables.Dispose();
    }

    public Func<Task> Dismiss { get; set; }

    public ReactiveCommand<ActionSheetAction, Unit> SelectActionCommand { get; }
    public ReactiveCommand<Unit, Unit> CancelCommand { get; }

    public ActionSheetConfig Configuration
    {
        get => _configuration;
        // A change notification is raised only when the new configuration differs from the current
        // one.
        set => this.RaiseAndSetIfChanged(ref _configuration, value);
    }
}
