/*
 * Builds the generics preference onboarding screen: an explanatory label and two selectable option
 * cards in a scroll view. Each card's initial selection comes from the view model's stored
 * Preference. A tap goes through SetPreference, which toggles the selection so at most one card is
 * selected. It then passes the resulting preference to the view model, or Default when no card is
 * selected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.DTO.Account;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.GenericsPreference
{
    public class GenericsPreferenceContentView : BaseContentView<GenericsPreferenceViewModel>
    {
        /// <summary>
        /// Inner stack, captured through Assign before the ScrollView wrap so SetPreference can
        /// search its children.
        /// </summary>
        protected StackLayout Stack;

        public GenericsPreferenceContentView(GenericsPreferenceViewModel viewModel, IStyles styles) : base(
            viewModel, styles)
        {
            var stack = new StackLayout
            {
                Padding = new Thickness(20, 20),
                Children =
                {
                    new Label
                        {
                            Text =
                                "By choosing yes, when appropriate, the pharmacist will offer you a less expensive generic brand and/or medication.\r\n\r\nThis will apply as a default setting for your orders. You can change this setting anytime in your preferences.",
                            FontSize = 16
                        }
                        .Margin(0, 20),
                    new CardOptionView("Yes, I prefer generic brands") {Selected = ViewModel.Preference == GenericMedicationsPreference.Prefer}
                        .InShadow(out var optionView1)
                        .WithNativeTouchEffect(x => SetPreference(x.Content, GenericMedicationsPreference.Prefer)),
                    new CardOptionView("No, thanks") {Selected = ViewModel.Preference == GenericMedicationsPreference.DoNotPrefer}
                        .InShadow(out var optionView2)
                        .WithNativeTouchEffect(x => SetPreference(x.Content, GenericMedicationsPreference.DoNotPrefer)),
                    new BoxView().Height(20),
                }
            };

            Content = stack.Assign(out Stack);

            Content = new ScrollView {Content = Content};
        }

        /// <summary>
        /// Selects the tapped card and clears every other one, or clears the tapped card if it was
        /// already selected.
        /// </summary>
        public async Task SetPreference(CardOptionView card, GenericMedicationsPreference preference)
        {
            // Cards may be direct children or the content of ShadowView<CardOptionView> wrappers.
            // Both sets are gathered and then filtered to CardOptionView, so wrapped cards are not
            // missed.
            foreach (var optionView in Stack.Children.Concat(Stack.Children.OfType<ShadowView<CardOptionView>>()
                         .Select(x => x.Content)).OfType<CardOptionView>())
                optionView.Selected = optionView == card && !optionView.Selected;

            await ViewModel.SetGenericsPreference(card.Selected switch
            {
                true => preference,
                false => GenericMedicationsPreference.Default
            });
        }
    }
}
