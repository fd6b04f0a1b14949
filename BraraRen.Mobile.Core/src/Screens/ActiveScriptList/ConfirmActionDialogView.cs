/*
 * A confirmation dialog that runs a supplied asynchronous action and then shows its outcome. The
 * dialog view passes its notifier to a view model that moves through a small state machine. The
 * first Confirm swaps in the loading content, awaits the action, and picks success or error
 * content from its result or exception. A later Confirm, once the state is ActionSucceeded or
 * ActionFailed, publishes the stored outcome and closes the dialog. Cancel publishes null and
 * cancels the dialog, and callers await Result to learn which happened.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Xamarin.Forms;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

using AiForms.Dialogs.Abstractions;

using ReactiveMarbles.Core;

using ReactiveUI.XamForms;
using AiForms.Dialogs;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using Xamarin.CommunityToolkit.UI.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using BraraRen.Mobile.Core.Screens.Scene;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList
{
    public class ConfirmActionDialogView<TActionResult> : DialogView
    {
        /// <summary>
        /// Confirm moves the dialog from Initial to PerformingAction and then to ActionSucceeded or
        /// ActionFailed; only those last two states make Confirm close the dialog.
        /// </summary>
        public enum ConfirmActionDialogState
        {
            Initial,
            PerformingAction,
            ActionSucceeded,
            ActionFailed
        }

        public ConfirmActionDialogView(
            ConfirmActionDialogViewModel<TActionResult> vm
        )
        {
            // Gives the view model this view's notifier so its Confirm and Cancel can close the
            // dialog; until this runs the model's property holds null.
            vm.DialogNotifier = this.DialogNotifier;

            Content = new Label { Text = "ConfirmActionDialog" }
                .Center();
        }

        public record ConfirmActionDialogContent(
            string Title,
            FormattedString Content,
            string ConfirmButtonText,
            SelrefenButtonStyle ConfirmButtonStyle
        );

        public class ConfirmActionDialogViewModel<TResult>
            : ReactiveMarbles.Core.RxObject
        {
            private readonly Func<Task<TResult>> _action;
            private readonly ConfirmActionDialogContent _initialContent;
            private readonly ConfirmActionDialogContent _loadingContent;
            private readonly Func<TResult, ConfirmActionDialogContent> _successContentFunc;
            private readonly Func<Exception, ConfirmActionDialogContent> _errorContentFunc;

            private ConfirmActionDialogState _state;
            public ConfirmActionDialogState State
            {
                get => _state;
                set => this.RaiseAndSetIfChanged(ref _state, value);
            }

            /// <summary>
            /// Backs Result and is completed by whichever of Confirm or Cancel ends the dialog
            /// first, since TrySetResult ignores any later call.
            /// </summary>
            private readonly TaskCompletionSource<object?> _resultCompletion
                = new TaskCompletionSource<object?>();

            public ConfirmActionDialogContent CurrentContent { get; set; }

            /// <summary>
            /// Holds either the action's TResult or the caught Exception, which is why Result is
            /// typed object? and callers must check which one they received.
            /// </summary>
            private object? _actionResult;

            public ReactiveCommand<Unit, Unit> ConfirmCommand { get; }
            public ReactiveCommand<Unit, Unit> CancelCommand { get; }

            public Task<object?> Result => _resultCompletion.Task;

            public IDialogNotifier DialogNotifier { get; set; } = null!;

            public ConfirmActionDialogViewModel(
                Func<Task<TResult>> action,
                ConfirmActionDialogContent initialContent,
                ConfirmActionDialogContent loadingContent,
                Func<TResult, ConfirmActionDialogContent> successContent,
                Func<Exception, ConfirmActionDialogContent> errorContent
            )
            {
                _initialContent = initialContent;
                CurrentContent = initialContent;
                _loadingContent = loadingContent;
                _action = action;
                _successContentFunc = successContent;
                _errorContentFunc = errorContent;

                ConfirmCommand = ReactiveCommand.CreateFromTask(Confirm);
                CancelCommand = ReactiveCommand.CreateFromTask(Cancel);
            }

            public virtual async Task Confirm()
            {
                if (
                    State == ConfirmActionDialogState.ActionSucceeded ||
                    State == ConfirmActionDialogState.ActionFailed
                )
                {
                    _resultCompletion.TrySetResult(_actionResult);

                    DialogNotifier.Complete();

                    return;
                }

                CurrentContent = _loadingContent;
                State = ConfirmActionDialogState.PerformingAction;

                try
                {
                    // An exception from the action is caught below and turned into error content,
                    // so a failure leaves the dialog open in ActionFailed instead of surfacing
                    // through ConfirmCommand.
                    var successResult = await _action();

                    CurrentContent = _successContentFunc(successResult);
                    State = ConfirmActionDialogState.ActionSucceeded;
                    _actionResult = successResult;
                }
                catch (Exception ex)
                {
                    CurrentContent = _errorContentFunc(ex);
                    State = ConfirmActionDialogState.ActionFailed;
                    _actionResult = ex;
                }
            }

            public virtual Task Cancel()
            {
                // Null marks cancellation, while a finished action yields its result or exception
                // instead.
                _resultCompletion.TrySetResult(null);
                DialogNotifier.Cancel();

                return Task.CompletedTask;
            }
        }
    }
}
