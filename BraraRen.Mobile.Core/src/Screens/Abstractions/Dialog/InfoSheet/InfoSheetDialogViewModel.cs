/*
 * Backs the info sheet: it holds the configuration and exposes a close command, a continue command
 * and a Result task that completes when either command finishes. InfoSheetDialogView assigns
 * Dismiss when it is bound. Continuing runs the configured callback, then Dismiss, then completes
 * Result and disposes Disposables.
 */
using DynamicData.Binding;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using ReactiveMarbles.Core;
using ReactiveMarbles.Mvvm;
using ReactiveUI;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.ObjectModel;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.InfoSheet;

public class InfoSheetDialogViewModel :
    RxObject,
    IRegisterAsSelf
{
    public CompositeDisposable Disposables { get; } = new();
    
    /// <summary>
    /// TrySetResult lets both commands complete this source without throwing, for example when
    /// close runs after continue.
    /// </summary>
    private readonly TaskCompletionSource<Unit> _resultCompletionSource = new();

    /// <summary>
    /// Completed when the user continues or dismisses the sheet.
    /// </summary>
    public Task<Unit> Result => _resultCompletionSource.Task;
    /// <summary>
    /// The same task as Result, exposed as a non-generic Task.
    /// </summary>
    public Task Completed => Result;

    public InfoSheetDialogConfiguration Configuration { get; private set; }

    public ReactiveCommand<Unit, Unit> DismissCommand { get; }
    public ReactiveCommand<Unit, Unit> ContinueCommand { get; }

    /// <summary>
    /// Assigned by InfoSheetDialogView when this view model becomes its binding context.
    /// </summary>
    public Func<Task> Dismiss { get; set; }

    public InfoSheetDialogViewModel(InfoSheetDialogConfiguration configuration)
    {
        Configuration = configuration;

        // With no Dismiss delegate bound yet, the close command only completes the result.
        DismissCommand = ReactiveCommand
            .CreateFromTask(async () =>
            {
                await (Dismiss?.Invoke() ?? Task.CompletedTask);
                _resultCompletionSource.TrySetResult(Unit.Default);
            });
        DismissCommand.WithGlobalExceptionHandler();

        ContinueCommand = ReactiveCommand
            .CreateFromTask(Continue);
        ContinueCommand.WithGlobalExceptionHandler();
    }

    private async Task Continue(CancellationToken canceller = default)
    {
        await Configuration.ContinueButtonAction();

        // Unlike DismissCommand, this path calls Dismiss with no null check, so the delegate has
        // to be assigned before continue runs.
        await Dismiss();

        _resultCompletionSource.TrySetResult(Unit.Default);

        // Disposes the Disposables collection after the result is set.
        Dispose();
    }

    private void Dispose()
    {
        Disposables.Dispose();
    }
}
