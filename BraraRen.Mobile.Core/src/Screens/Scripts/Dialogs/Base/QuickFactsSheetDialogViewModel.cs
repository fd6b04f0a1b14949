/*
 * Holds the content and actions of a quick-facts sheet dialog, which the caller fills in before
 * showing it. Dismissing awaits the Dismiss delegate. Continuing awaits CtaAction and then
 * Dismiss. Both commands then dispose Disposables.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Container.Markers;
using ReactiveMarbles.Core;
using ReactiveUI;
using BraraRen.Mobile.Core.Extensions;

namespace BraraRen.Mobile.Core.Screens.Scripts.Dialogs.Base;

public class QuickFactsSheetDialogViewModel : RxObject, IRegisterAsSelf
{
    public string Title { get; set; }

    public string Intro { get; set; }

    public List<QuickFact> Facts { get; set; } = new List<QuickFact>();

    public string CtaText { get; set; }

    public Func<Task> CtaAction { get; set; }

    public ReactiveCommand<Unit, Unit> DismissCommand { get; }

    public ReactiveCommand<Unit, Unit> ContinueCommand { get; }

    public Func<Task> Dismiss { get; set; }

    public CompositeDisposable Disposables { get; } = new CompositeDisposable();

    public QuickFactsSheetDialogViewModel()
    {
        DismissCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // A null Dismiss falls back to a completed task, so the command still finishes and
            // disposes.
            await (Dismiss?.Invoke() ?? Task.CompletedTask);
            Dispose();
        });
        DismissCommand.WithGlobalExceptionHandler();

        ContinueCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // CtaAction completes before Dismiss runs. If it throws, the remaining steps are
            // skipped.
            await (CtaAction?.Invoke() ?? Task.CompletedTask);
            await (Dismiss?.Invoke() ?? Task.CompletedTask);
            Dispose();
        });
    }

    private void Dispose()
    {
        Disposables.Dispose();
    }
}
