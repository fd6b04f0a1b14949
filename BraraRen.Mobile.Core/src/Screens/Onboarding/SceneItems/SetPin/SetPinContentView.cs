/*
 * Builds the PIN setup screen as one scrolling column: a PIN entry that is given the view model's
 * ValidatePin and bound to its PIN, then two PIN rules, each shown by a message view bound to a
 * rule object from the view model, then a card with a switch bound to UseBio. Once the layout is
 * built it is wrapped for scrolling, and the first digit field is focused shortly after
 * construction.
 */
using System;

using Xamarin.Forms;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SetPin.Views;
using Sharpnado.Shadows;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Microsoft.IdentityModel.Tokens;
using BraraRen.Mobile.Core.Controls.Card;
using FFImageLoading.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SetPin
{
    /// <summary>
    /// PIN entry, the list of PIN rules, and an optional biometric unlock switch.
    /// </summary>
    public class SetPinContentView : BaseContentView<SetPinViewModel>
    {
        /// <summary>
        /// Refers to the inner column of children, not to the scroll view that ends up as Content,
        /// so code using it reaches the rows directly.
        /// </summary>
        protected StackLayout Stack;

        /// <summary>
        /// Filled by Assign while the layout is built, before the delayed focus call starts, so
        /// that call finds the entry set rather than null.
        /// </summary>
        PinEntry PinEntryView;

        public SetPinContentView(
            SetPinViewModel viewModel,
            IStyles styles) : base(viewModel, styles)
        {
            // This first Content value is temporary: it is read back below and placed inside a
            // scroll view. The biometric card's visibility is read from HideBiometricInfo only
            // once, here, so a later change to that value does not show or hide the card.
            Content = new StackLayout
            {
				Children =
                {
                    new PinEntry(ViewModel.ValidatePin)
                        .Bind<PinEntry>(PinEntry.PINProperty, path: nameof(SetPinViewModel.PIN))
                        .Assign(out PinEntryView),

                    new StackLayout {
                        Spacing = 0,
                        Children =
                        {
                            new Label() {
                                // The two rule views below are given their own BindingContext from
                                // the view model's rule objects instead of inheriting the screen's
                                // context.
                                Text = "Your pin must:",
                                FontSize = 16,
                                FontFamily = "Regular",
                            }.Margins(bottom: 4),
                            new PinValidationMessageView {
                                BindingContext = ViewModel.NonConsecutiveDigitsRule
                            },
                            new PinValidationMessageView {
                                BindingContext = ViewModel.NoMoreThanTwoRepeatedDigitsRule
                            },
                        }
                    }.Margin(20, 5),
                    new GridCardView {
                        CornerRadius = 20,
                        IsVisible = !ViewModel.HideBiometricInfo,
                        Content = {
                            ColumnDefinitions = Columns.Define(
                                Star,
                                Auto
                            ),

                            Children =
                            {
                                new Label() {
                                    FontSize = 16,
                                    Text = "Unlock with Face ID or Touch ID when available",
                                }
                                .TextCenterVertical()
                                .CenterVertical()
                                .Column(0),

                                new Switch()
                                {
                                    IsToggled = true,
                                }
                                .Bind(path: nameof(ViewModel.UseBio))
                                .Right()
                                .Column(1),
                            }
                        }
                    }.Margin(20d),
                }
            }.Assign(out Stack);

            // The stack is wrapped in a scroll view so content stays reachable when the keyboard
            // is up; Stack still refers to the inner layout.
            Content = new ScrollView
            {
                Content = Content,
            };

            // Focus is asked for after a short delay, on the main thread, so the entry is in the
            // layout before it gets focus and the keyboard opens.
            Task.Delay(TimeSpan.FromSeconds(0.1))
                .ContinueWith(_ => Device.InvokeOnMainThreadAsync(() => PinEntryView.FirstEntry.Focus()));
        }
	}
}
