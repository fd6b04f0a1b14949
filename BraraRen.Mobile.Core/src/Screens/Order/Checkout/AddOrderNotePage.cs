/*
 * Builds the modal screen where the user writes a note for the pharmacist and sets a "call me to
 * discuss my order" switch, all bound to AddOrderNoteViewModel. The editor and switch write
 * straight into the view model's Notes and CallToDiscussOrder through bindings. The buttons only
 * invoke view model commands, so closing the page and returning the values happens there. The
 * page's one piece of its own state is the editor reference, which it keeps so it can focus the
 * editor each time the page appears.
 */
using System.Windows.Input;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    using Abstractions.Page;
    using Controls;
    using Extensions;
    using Scene.Models;
    using Style;


    public class AddOrderNotePage : SelrefenDetailPage<AddOrderNoteViewModel>
    {
        /// <summary>
        /// Filled by Assign(out NotesEntry) while the constructor builds the layout, so it is set
        /// before OnAppearing can run.
        /// </summary>
        private Editor NotesEntry;

        public AddOrderNotePage(AddOrderNoteViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // Swaps the inherited header back arrow for a close glyph, because the page is
            // presented modally.
            TopHeaderBackButtonView.Source = new FontImageSource
                { FontFamily = "fa6-solid", Glyph = "close", Size = 22, Color = Color.White };
            TopHeaderBackButtonView.Command = ViewModel.PopCommand;
            HeaderTitle = "Note to pharmacist";

            // The primary button's text follows CanClearNote: true shows "Update note", false
            // shows "Add note". The secondary "Clear Note" button is visible only when
            // CanClearNote is true, and TranslationY of -8 pulls it up under the primary button.
            Content = new StackLayout()
            {
                Padding = 20,
                Spacing = 16,
                Children =
                {
                    new Grid()
                    {
                        // Neither child sets Row or Column, so both land in cell 0,0 and overlap.
                        // At the same height of 150, the entry acts as a framed backdrop, and the
                        // editor's margin of 4 keeps its text inside that frame.
                        Children =
                        {
                            new StandardEntry
                                {
                                    // InputTransparent with IsEnabled false keeps the backdrop
                                    // from taking focus or taps, so touches reach the editor drawn
                                    // over it.
                                    InputTransparent = true,
                                    IsEnabled = false,
                                    TextColor = Styles.AppColours.TextColour,
                                    UnfocusedBorderColor = Styles.AppColours.Accent,
                                    VerticalTextAlignment = TextAlignment.Start
                                }
                                .Height(150),
                            new Editor {FontFamily = "Regular", Keyboard = Keyboard.Chat}.Margin(4)
                                .Height(150)
                                .Bind(nameof(ViewModel.Notes))
                                .Assign(out NotesEntry)
                        }
                    },
                    new Grid()
                    {
                        ColumnDefinitions = Columns.Define(Star, Auto),
                        Children =
                        {
                            new Label {Text = "Call me to discuss my order", FontSize = 16}.CenterVertical().Column(0),
                            new Switch {ThumbColor = Color.White}.CenterVertical().Column(1).Bind(
                                nameof(ViewModel.CallToDiscussOrder))
                        }
                    },
                    new Button
                        {
                            Command = ViewModel.AddNoteCommand
                        }
                        .Bind(Button.TextProperty, nameof(ViewModel.CanClearNote), convert: (bool x) => x ? "Update note" : "Add note")
                        .CenterVertical(),
                    new Button
                        {
                            Text = "Clear Note",
                            Command = ViewModel.ClearNoteCommand,
                            TranslationY = -8
                        }
                        .SetStyle(SelrefenButtonStyle.Secondary)
                        .CenterVertical()
                        .Bind(IsVisibleProperty, nameof(ViewModel.CanClearNote))
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs after base.OnAppearing so the editor takes focus, and the keyboard can open,
            // each time the page is shown.
            NotesEntry.Focus();
        }
        
    }
}
