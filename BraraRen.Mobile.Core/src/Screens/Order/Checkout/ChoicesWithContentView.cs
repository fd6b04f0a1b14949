/*
 * Builds a tab-like selector: one button per choice sits in a top row, and a frame spanning every
 * column below them shows the selected choice's content. A click does not change the view
 * directly; it passes the choice's key to the selection callback. The view re-renders only when
 * the value stream emits a key that matches a choice. Each choice's optional validity stream
 * enables or disables its button, and if the shown choice turns invalid, the first other choice is
 * requested through the same callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class ChoicesWithContentView : ContentView
    {
        /// <summary>
        /// Maps each choice to its button so a key from the value stream can be turned into the
        /// button to highlight.
        /// </summary>
        private readonly Dictionary<ChoiceWithContent, Button> _choiceControls = new();

        private CompositeDisposable _disposables;
        /// <summary>
        /// Holds the buttons whose validity stream last reported false, so that restyling after a
        /// selection keeps them greyed out.
        /// </summary>
        private Dictionary<Button, bool> _disabled = new();
        private readonly Action<object> _onSelectionMade;

        private readonly IObservable<object> _valueUpdates;
        private readonly Dictionary<object, ChoiceWithContent> _choices;
        private ChoiceWithContent _selectedChoice;

        public Grid MainGrid;

        public Frame DisplayedContentArea;

        public ChoicesWithContentView(
            CompositeDisposable? disposables,
            IObservable<object> valueUpdates,
            Action<object> onSelectionMade,
            params ChoiceWithContent[] choices)
        {
            _disposables = disposables;
            _onSelectionMade = onSelectionMade;
            _valueUpdates = valueUpdates;
            // Keys must be distinct and non-null, because ToDictionary throws on a duplicate or
            // null key.
            _choices = choices.ToDictionary(x => x.ChoiceKey);

            // Spacing shrinks as choices are added: two choices give 20 / 1.0 = 20, and four give
            // 20 / 2.0 = 10.
            Content = MainGrid = new Grid()
            {
                ColumnSpacing = (int)(20 / (choices.Length / 2.0)),

                ColumnDefinitions = Columns.Define(
                    choices.Select(x => GridLength.Star).ToArray()
                ),
                RowDefinitions = Rows.Define(
                    GridLength.Auto,
                    GridLength.Auto
                ),
                Children =
                {
                    new Frame { HasShadow = false, Padding = 0 }
                        .Assign(out DisplayedContentArea)
                        .FillExpandHorizontal()
                        .Row(1)
                        .Column(0, choices.Length),
                }
            };

            var index = 0;

            // Used only for the initial button styles: the first choice flagged Selected, or the
            // first choice if none is flagged.
            var selected = choices.FirstOrDefault(x => x.Selected)
                                 ?? choices.FirstOrDefault();

            foreach (var c in choices)
            {
                // The last Column call wins, so each button lands in its own column in list order,
                // and the earlier Column(1) has no lasting effect.
                var button = new Button()
                    .Row(0)
                    .Column(1)
                    .Invoke(x => x.Text = c.Title)
                    .Invoke(x => x.Clicked += (a, b) => _onSelectionMade?.Invoke(c.ChoiceKey))
                    .SetStyle(c == selected ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Secondary)
                    .Column(index++);

                // Validity changes are throttled onto the UI thread over 50 ms windows, and a
                // repeated value returns early, so style and state change only on a real
                // transition.
                if (c.Valid is not null)
                    c.Valid
                     .ThrottleToUI(_ => TimeSpan.FromSeconds(0.05))
                     .Subscribe(x =>
                     {
                         if (button.IsEnabled == x)
                             return;
                         button.IsEnabled = x;

                         // An enabled button is styled against the initial default choice, not the
                         // current selection; a disabled button always gets the Disabled style.
                         button.SetStyle(x ? c == selected ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Secondary : SelrefenButtonStyle.Disabled);

                         _disabled[button] = !x;

                         // When the choice on screen becomes invalid, the first other choice in
                         // list order is requested, whether or not that choice is valid itself.
                         if (c == _selectedChoice && !x)
                         {
                             var nextOptionToSelect = choices.FirstOrDefault(d => d != c);
                             if (nextOptionToSelect is not null)
                                 _onSelectionMade?.Invoke(nextOptionToSelect.ChoiceKey);
                         }
                     })
                     .DisposeWith(_disposables);

                MainGrid.Children.Add(button);

                _choiceControls[c] = button;
            }

            // Null values and keys that match no choice are dropped. Results are delivered on the
            // SynchronizationContext captured when the constructor runs.
            valueUpdates
                .WhereNotNull()
                .Select(x => _choices.GetValueOrDefault(x))
                .WhereNotNull()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(
                    x => OptionSelected(_choiceControls.GetValueOrDefault(x), x)
                         .FireAndForgetSafeAsync())
                .DisposeWith(_disposables);
        }

        /// <summary>
        /// Updates the on screen appearance for a choice emitted by <see cref="_valueUpdates"/>
        /// and shows its content.
        /// </summary>
        private async Task OptionSelected(Button button, ChoiceWithContent choice)
        {
            // Recorded so that a later validity change can tell whether the invalidated choice is
            // the one on screen.
            _selectedChoice = choice;
            foreach (var currentlyDisplayedButton in MainGrid.Children.OfType<Button>())
            {
                // The matching button becomes Primary, buttons recorded as disabled stay Disabled,
                // and all others become Secondary.
                currentlyDisplayedButton.SetStyle(
                    currentlyDisplayedButton == button 
                        ? SelrefenButtonStyle.Primary 
                        : _disabled.TryGetValue(currentlyDisplayedButton, out var d) && d 
                            ? SelrefenButtonStyle.Disabled 
                            : SelrefenButtonStyle.Secondary
                );
            }
            // The factory is called on every selection, so reselecting a choice builds a fresh
            // view instead of reusing the previous one.
            DisplayedContentArea.Content = choice.Content.Invoke().Fill();
            
        }
    }

    /// <param name="Title">The text to be displayed in the button</param>
    /// <param name="ChoiceKey">An object that is used to identify the <see cref="ChoiceWithContent"/></param>
    /// <param name="Content">A factory to create the view that will be displayed if this choice is selected</param>
    /// <param name="Selected">Determines if this is the default Choice</param>
    /// <param name="Valid">Determines if this choice is enabled</param>
    public record ChoiceWithContent(
        string? Title,
        object? ChoiceKey,
        Func<View> Content,
        bool Selected = false,
        IObservable<bool>? Valid = default)
    {
    }
}
