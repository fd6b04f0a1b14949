/*
 * Presents a detail page for entering card details: a scrollable card form above a button bound to
 * the view model's save command. The button's style follows whether the entered details are valid,
 * and the name field gets focus each time the page appears. Content must be built before bindings,
 * because the binding step and the appearing handler use controls assigned while building.
 */
using System;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Order.Views;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class EditCreditCardPage : SelrefenDetailPage<EditCreditCardViewModel>
    {
        private EditCreditCardView EditCreditCardView;
        private Button SaveButton;
        public EditCreditCardPage(EditCreditCardViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Add card details");
            // Must run before SetBindings, which styles the SaveButton assigned here.
            SetContent();
            SetBindings();
        }

        private void SetContent()
        {
            Content = new Grid
            {
                RowDefinitions = Rows.Define(GridLength.Star),
                Children =
                {
                    new ScrollView()
                    {
                        // The form takes row 0 and the save button row 1; the bottom padding of 40
                        // leaves room below the button when scrolled.
                        Content = new Grid()
                        {
                            RowSpacing = 10,
                            Padding = new Thickness(20, 20, 20, 40),
                            RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto),
                            Children =
                            {
                                new EditCreditCardView(ViewModel, Styles).Assign(out EditCreditCardView),
                                new Button() { Text = "Use Credit Card", Command = ViewModel!.SaveCommand }
                                    .Assign(out SaveButton)
                                    .AsyncWrapped()
                                    .Margins(top:10)
                                    .Top()
                                    .Row(1)
                            }
                        }.Row(0).Fill()
                    }
                }
            };
        }

        private void SetBindings()
        {
            //Card details valid changes
            this.WhenAnyValue(x => x.ViewModel.DetailsValid)
                .Subscribe(x => SaveButton.SetStyle(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled));
        }
    
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focuses the name field every time the page appears, not only on first display.
            EditCreditCardView.NameOnCardEntry.Entry.Focus();
        }
    }
}
