/*
 * Holds the settings for a choice dialog over options of type TOption: its texts, icon, option
 * list, the set of options given a warning tint, and per-option colour, title and subtitle
 * functions. Title and subtitle functions pass through a wrapper, so any exception thrown while
 * formatting an option yields an empty string instead of reaching the dialog.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Choice
{
    public class ChoiceDialogConfiguration<TOption>
    {
        public string? Title { get; set; }
        public string? Subtitle { get; set; }
        public string? Message { get; set; }
        public string? CancelText { get; set; }
        /// <summary>
        /// Options shown with a warning tint.
        /// </summary>
        public HashSet<TOption> DestructiveOptions { get; set; } = new();
        /// <summary>
        /// When set, the colour of each option's text (or button).
        /// </summary>
        public Func<TOption, Color>? ColorForOption { get; set; }
        public bool AllowCancel { get; set; } = true;
        public string ContinueText { get; set; } = "Continue";
        public string? Icon { get; set; }
        public ImageSource? IconImageSource { get; set; }
        public List<TOption> Options { get; set; } = new();
        /// <summary>
        /// The default title is the option's ToString, and an empty string for a null option.
        /// </summary>
        private Func<TOption, string> _titleForOption = TitleForOptionWrapper(x => x?.ToString() ?? string.Empty );

        public Func<TOption, string> TitleForOption
        {
            get => _titleForOption;
            // Every assigned formatter is wrapped, including null, whose call then throws inside
            // the wrapper and so gives an empty string.
            set => _titleForOption = TitleForOptionWrapper(value);
        }

        private Func<TOption, string> _subtitleForOption;
        public Func<TOption, string> SubtitleForOption
        {
            get => _subtitleForOption;
            // A null subtitle function stays null, unlike the title, so readers can tell that no
            // subtitle is wanted.
            set => _subtitleForOption = value == null ? null : TitleForOptionWrapper(value);
        }
        /// <summary>
        /// Catches every exception from the formatter, so a function that throws on some option
        /// shows that option with empty text.
        /// </summary>
        static Func<TOption, string> TitleForOptionWrapper(Func<TOption, string> titleForOption) => option =>
        {
            try
            {
                return titleForOption(option);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        };
    }
}
