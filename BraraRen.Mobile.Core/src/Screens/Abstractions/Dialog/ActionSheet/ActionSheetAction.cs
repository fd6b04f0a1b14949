/*
 * Describes one action-sheet entry: its label, the async callback it runs, its button style
 * (Primary unless set) and whether it is the cancel entry.
 */
using System;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.ActionSheet;

public record ActionSheetAction
{
    public string Text { get; init; }
    public Func<Task> Action { get; init; }
    public SelrefenButtonStyle Style = SelrefenButtonStyle.Primary;
    public bool IsCancel { get; init; }
}
