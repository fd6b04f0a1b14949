/*
 * Builds a ChoiceDialogConfiguration from arguments. Cancel stays off, and there is no custom
 * colour or message unless one is given.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Choice
{
    public static class ChoiceConfiguration
    {
        public static ChoiceDialogConfiguration<TOption> Create<TOption>(
            List<TOption> options,
            Func<TOption, string> titleForOption,
            string title,
            string message = null,
            bool allowCancel = false,
            string cancelText = null,
            HashSet<TOption> destructiveOptions = null,
            Func<TOption, Color> colorForOption = null)
        {
            // A null destructiveOptions becomes an empty set because the content view calls
            // Contains on it for every option without a null check. colorForOption may stay null,
            // since the view tests it first.
            return new ChoiceDialogConfiguration<TOption>()
            {
                Options = options,
                TitleForOption = titleForOption,
                Title = title,
                Message = message,
                AllowCancel = allowCancel,
                CancelText = cancelText,
                DestructiveOptions = destructiveOptions ?? new HashSet<TOption>(),
                ColorForOption = colorForOption
            };
        }
    }
}
