/*
 * Settings that InfoSheetDialogView and InfoSheetDialogViewModel read to build and run an info
 * sheet: its texts, the continue button's style and the callback that continuing runs.
 */
using BraraRen.Mobile.Core.Screens.Scene.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.InfoSheet;

public record InfoSheetDialogConfiguration
{
    public string Title { get; init; } = null;
    public string Message { get; init; } = null;
    public string ContinueButtonText { get; init; } = null;
    public SelrefenButtonStyle ContinueButtonStyle { get; init; } = SelrefenButtonStyle.Primary;
    /// <summary>
    /// Defaults to an already-completed task, so awaiting it in the view model's Continue does
    /// nothing when no callback is given.
    /// </summary>
    public Func<Task> ContinueButtonAction { get; init; } = () => Task.CompletedTask;
}
