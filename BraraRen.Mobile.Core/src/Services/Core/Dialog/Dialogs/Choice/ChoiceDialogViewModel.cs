/*
 * Holds the state of a choice dialog and turns the user's choice into a single awaited result.
 * Choosing an option either completes the result at once or, when continue text is configured,
 * only records the selection and enables Continue. Each completing path sets the result first,
 * then awaits the Dismiss callback supplied by the view, then disposes the subscriptions collected
 * in Disposables.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using ReactiveMarbles.Core;
using ReactiveUI;

namespace BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Choice;

public class ChoiceDialogViewModel<TOption> : RxObject
{
    /// <summary>
    /// Completes once, with the chosen option or with default when cancelled; Completed is the same
    /// task without its value.
    /// </summary>
    public Task<TOption?> Result => _resultCompletionSource.Task;
    public Task Completed => Result;

    public ChoiceDialogConfiguration<TOption> Configuration { get; }

    public ReactiveCommand<TOption, Unit> SelectOptionCommand { get; }
    public ReactiveCommand<Unit, Unit> CancelCommand { get; }
    public ReactiveCommand<Unit, Unit> ContinueCommand { get; }

    public TOption? SelectedOption
    {
        get => _selectedOption;
        set => RaiseAndSetIfChanged(ref _selectedOption, value);
    }

    public bool IsSelectAndContinue
    {
        get => _isSelectAndContinue;
        set => RaiseAndSetIfChanged(ref _isSelectAndContinue, value);
    }

    public bool CanContinue
    {
        get => _canContinue;
        set => RaiseAndSetIfChanged(ref _canContinue, value);
    }

    public CompositeDisposable Disposables { get; } = new();

    private readonly TaskCompletionSource<TOption?> _resultCompletionSource = new();
    private TOption? _selectedOption;
    private bool _isSelectAndContinue;
    private bool _canContinue;

    public ChoiceDialogViewModel(ChoiceDialogConfiguration<TOption> config)
    {
        Configuration = config;
        // Any non-empty continue text switches on select-and-continue mode; null or empty text
        // makes a tap choose immediately.
        IsSelectAndContinue = !string.IsNullOrEmpty(config.ContinueText);

        SelectOptionCommand = ReactiveCommand.CreateFromTask<TOption>(SelectOption);
        SelectOptionCommand.WithGlobalExceptionHandler();

        CancelCommand = ReactiveCommand.CreateFromTask(Cancel);
        CancelCommand.WithGlobalExceptionHandler();

        ContinueCommand = ReactiveCommand.CreateFromTask(Continue);
        ContinueCommand.WithGlobalExceptionHandler();
    }

    public void SetResult(TOption ret)
    {
        // TrySetResult keeps the first result, and later calls from any path are ignored.
        _resultCompletionSource.TrySetResult(ret);
    }

    /// <summary>
    /// The choice made (default when cancelled).
    /// </summary>
    public void Done(TOption? option) => SetResult(option!);

    public void SetCancelled()
    {
        // Cancelling yields default, so callers cannot tell it apart from choosing an option whose
        // value is default.
        _resultCompletionSource.TrySetResult(default);
    }

    public Func<Task> Dismiss { get; set; }

    private void Dispose()
    {
        Disposables.Dispose();
    }

    public async Task Continue()
    {
        // Does nothing until an option has been selected and has enabled Continue.
        if (!CanContinue || SelectedOption is null)
        {
            return;
        }

        SetResult(SelectedOption);
        await Dismiss();
        Dispose();
    }

    public async Task Cancel()
    {
        SetCancelled();
        await Dismiss();
        Dispose();
    }

    public async Task SelectOption(TOption option, CancellationToken arg)
    {
        SelectedOption = option;

        if (IsSelectAndContinue)
        {
            // A null option leaves Continue disabled.
            CanContinue = option is not null;
        }
        else
        {
            SetResult(option);
            await Dismiss();
            Dispose();
        }
    }
}
