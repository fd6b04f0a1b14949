/*
 * Joins four one-digit numeric entries into a single PIN field whose value is pushed out through
 * the OneWayToSource PIN property. Text changes and backspace on each entry call Go, which
 * rebuilds PIN from the leading filled entries and moves focus one step forward or back. Stepping
 * past the last entry runs the constructor's validator: false shakes the row, and true drops
 * focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicData;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BraraRen.Mobile.Core.Controls {
    public class PinEntry : StackLayout {
        public static readonly BindableProperty PINProperty
            = BindableProperty.Create(nameof(PIN), typeof(string), typeof(PinEntry), "", BindingMode.OneWayToSource);
        public readonly StandardEntry FirstEntry;

        public readonly List<StandardEntry> PinEntries = new List<StandardEntry>();
        public readonly Func<string, bool> _validatePin;

        public string PIN {
            set => SetValue(PINProperty, value);
            get => (string)GetValue(PINProperty);
        }

        public PinEntry(Func<string, bool> validatePin) {
            _validatePin = validatePin;
            Orientation = StackOrientation.Horizontal;
            Spacing = 20;
            HeightRequest = 100;
            Padding = new Thickness(20, 20, 20, 0);
            this.Children.AddRange(
                PinCharEntry(out FirstEntry),
                PinCharEntry(out var _),
                PinCharEntry(out var _),
                PinCharEntry(out var _)
            );
            // Set once all entries exist, so only the first entry accepts PinEntries.Count
            // characters, enough for a pasted PIN; the rest keep 2.
            FirstEntry.MaxLength = PinEntries.Count;
        }

        public View PinCharEntry(out StandardEntry entry) {
            var view = new StandardEntry {
                FontSize = 32,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            }.Invoke(x => {
                x.MaxLength = 2;
                x.Keyboard = Keyboard.Numeric;
                x.IsiOSDoneButtonVisible = false;
                x.TextChanged += XOnTextChanged;
                x.OnBackspace += OnBackspace;
                x.Focused += XOnFocused;
            }).AddTo(PinEntries);

            return view.InShadow(out entry);
        }

        private StandardEntry GetPreviousEntry(StandardEntry entry) {
            var index = PinEntries.IndexOf(entry) - 1;
            return index < 0 ? null : PinEntries[index];
        }

        private void XOnFocused(object sender, FocusEventArgs e) {
            var entry = (StandardEntry) sender;
            var previousEntry = GetPreviousEntry(entry);

            // When an entry gets focus while the one before it is blank, focus moves back; each
            // entry repeats this check, so focus ends on the first blank.
            if ((previousEntry is not null and var prevEntry) && string.IsNullOrWhiteSpace(prevEntry.Text)) {
                previousEntry.Focus();
                return;
            }
            entry.CursorPosition = entry.Text?.Length ?? 0;
            entry.SelectionLength = 0;
        }

        void OnBackspace(object sender, EventArgs e) {
            var entry = (StandardEntry) sender;

            // Clearing fires TextChanged with empty text, which calls Go(entry, -1) itself; an
            // entry that is already empty moves back directly.
            if (!string.IsNullOrWhiteSpace(entry.Text)) {
                entry.Text = "";
                return;
            }

            Go(entry, -1);
        }

        private void XOnTextChanged(object sender, TextChangedEventArgs e) {
            var entry = (StandardEntry) sender;
            var text = e.NewTextValue;
            if (text.Length == 0) {
                Go(entry, -1);
                return;
            }

            // Keeps only the new digit: old "3" and new "37" leave "7"; old "3" and new "33" strip
            // to empty, so "3" stays. The assignment re-enters this handler with one character and
            // advances.
            if (text.Length == 2) {
                if (!string.IsNullOrWhiteSpace(e.OldTextValue)) {
                    text = e.NewTextValue!.Replace(e.OldTextValue, "");
                }
                
                entry.Text = string.IsNullOrWhiteSpace(text) ? e.NewTextValue![0].ToString() : text[0].ToString();
                return;
            }

            // A numeric paste like "1234" into the first entry is spread one digit per entry, and
            // each assignment re-enters this handler and advances focus.
            if (text.Length == PinEntries.Count && int.TryParse(text, out _) && FirstEntry.IsFocused) {
                Device.BeginInvokeOnMainThread(async () => {
                    for (var i = 0; i < PinEntries.Count; i++) {
                        PinEntries[i].Text = text[i].ToString();

                        await Task.Delay(20);
                    }
                });
                
                return;
            }
            if (text.Length > 2) {
                // Keeps the first digit, e.g. "a5b" gives "5"; with no digit FirstOrDefault yields
                // '\0', which equals 0, so the entry clears.
                var theOne = text.FirstOrDefault(c => int.TryParse(c.ToString(), out _));
                entry.Text = theOne == 0 ? "" : theOne.ToString();
                return;
            }

            Go(entry, 1);
        }

        private void Go(StandardEntry entry, int direction) {
            
            // TakeWhile stops at the first blank, so entries "1", "", "3", "" give PIN "1".
            PIN = string.Join("", PinEntries.TakeWhile(x => !string.IsNullOrWhiteSpace(x.Text)).Select(x => !string.IsNullOrWhiteSpace(x.Text) ? x.Text : "*"));
            
            var index = PinEntries.IndexOf(entry) + direction;
            if (index < 0) return;
            // Only a step past the last entry validates; a step before the first does nothing.
            if (index > PinEntries.Count - 1) {
                if (!_validatePin(PIN)) {
                    new ShakeAnimation().Animate(this);
                } else {
                    entry.Unfocus();
                }

                return;
            }

            PinEntries[index].Focus();
        }
    }
}
