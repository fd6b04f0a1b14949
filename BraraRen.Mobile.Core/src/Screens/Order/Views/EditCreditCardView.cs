/*
 * Builds a payment-card form whose fields are bound by property name to the view model's
 * NameOnCard, CardNumber, CardExpiry, CVV and SaveCard. The constructor stores the styles, sets
 * the binding context, builds the grid in SetContent and only then calls SetBindings. That order
 * matters because the subscriptions in SetBindings write to the entry fields and icon labels that
 * SetContent assigns. Validation state changes from the view model become messages under each
 * entry, and the CardIssuer value recolours the Visa and Mastercard icons.
 */
using System;
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Order.Checkout;
using BraraRen.Mobile.Core.Style;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using XamarinFastEntrySample.FastEntry;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Views
{
    public class EditCreditCardView : ReactiveContentView<EditCreditCardViewModel>
    {
        #region Fields

        /// <summary>
        /// These fields are filled through Assign while SetContent builds the grid, so they stay
        /// null until the constructor has run it.
        /// </summary>
        public FormEntry NameOnCardEntry;
        public FormEntry CardNumberEntry;
        public FormEntry CardExpiryEntry;
        public FormEntry CvvEntry;

        /// <summary>
        /// Kept so the CardIssuer subscription can recolour the brand icons after the layout is
        /// built.
        /// </summary>
        private Label visaIcon;
        private Label mastercardIcon;
        
        #endregion

        /// <summary>
        /// Must be set before SetContent runs, because CCLabel reads AppColours from it.
        /// </summary>
        private IStyles Styles { get; }

        public EditCreditCardView(EditCreditCardViewModel viewModel, IStyles styles)
        {
            Styles = styles;
            this.BindingContext = viewModel;
            SetContent();
            SetBindings();
        }

        /// <summary>
        /// Makes one brand-icon label in the fa6-brands font. It starts in GreyBlue, the same
        /// colour the issuer switch uses when no issuer matches.
        /// </summary>
        private Label CCLabel(string icon)
        {
            var label = new Label()
            {
                Text = icon,
                FontFamily = "fa6-brands",
                TextColor = Styles.AppColours.GreyBlue,
                FontSize = 24
            };
            return label;
        }

        #region UI

        private void SetContent()
        {
            // None of the children declare column definitions. Column(0, 2) lets the name and
            // number entries span the two columns that the expiry and CVV entries share in row 2.
            var gridLayout = new Grid() { RowSpacing = 10, ColumnSpacing = 10, RowDefinitions = Rows.Define(GridLength.Auto, GridLength.Auto, GridLength.Auto) };


            gridLayout.Children.Add(new FormEntry("Name on Card", "", false)
            {
                    TitleLabel = {FontFamily = "Semibold"}
                }.Bind(
                    FormEntry.TextProperty,
                    nameof(ViewModel.NameOnCard)).Assign(out NameOnCardEntry)
                .Row(0)
                .Column(0,2));

            // The mask "#### #### #### ####" holds 16 digits and 3 spaces, which is 19 characters
            // and matches MaxLength = 19.
            gridLayout.Children.Add(new FormEntry("Card Number", "0000 0000 0000 0000", true)
            {
                TitleIcon = "lock-keyhole",
                Entry =
                {
                    Keyboard = Keyboard.Numeric,
                    Behaviors = {new XamarinFastEntryBehaviour() {MaxLength = 19, Mask = "#### #### #### ####"}}
                },
                RightLabelContentView =
                {
                    Content = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 10,
                        Children =
                        {
                            CCLabel("cc-visa").Assign(out visaIcon),
                            CCLabel("cc-mastercard").Assign(out mastercardIcon)
                        }
                    }
                },
                TitleLabel = {FontFamily = "Semibold"}
            }.Bind(
                    FormEntry.TextProperty,
                    nameof(ViewModel.CardNumber))
                .Assign(out CardNumberEntry)
                .Row(1)
                .Column(0, 2));

            // The mask "##/##" holds 4 digits and a slash, which is 5 characters and matches
            // MaxLength = 5. The "MM YY" placeholder shows the expected order.
            gridLayout.Children.Add(new FormEntry("Expiry", "MM YY", false)
            {
                Entry =
                {
                    Keyboard = Keyboard.Numeric,
                    Behaviors = {new XamarinFastEntryBehaviour(){  MaxLength = 5, Mask = "##/##"} }
                },
                TitleLabel = {FontFamily = "Semibold"}
            }.Bind(
                    FormEntry.TextProperty,
                    nameof(ViewModel.CardExpiry))
                .Assign(out CardExpiryEntry)
                .Row(2)
                .Column(0));

            // This entry has no mask behaviour, so the Entry's own MaxLength of 3 is the only
            // length limit. IsPassword hides the digits, and ReturnType Done marks it as the last
            // text field.
            gridLayout.Children.Add(new FormEntry("CVV", null, false)
            {
                TitleIcon = "lock-keyhole",
                Entry =
                {
                    Keyboard = Keyboard.Numeric,
                    IsPassword = true,
                    Placeholder = "123",
                    MaxLength = 3,
                    ReturnType = Xamarin.Forms.ReturnType.Done
                },
                TitleLabel = {FontFamily = "Semibold"}
            }.Bind(
                    FormEntry.TextProperty,
                    nameof(ViewModel.CVV))
                .Assign(out CvvEntry)
                .Row(2)
                .Column(1));
            
            // Row 3 holds the save-card label on the left and a switch on the right. The switch is
            // bound to SaveCard.
            gridLayout.Children.Add(new Label{Text = "Save card", FontSize = 16, FontFamily = "Bold"}.LeftExpand().Margins(top: 10).Row(3).Column(0));
            gridLayout.Children.Add(new Switch().Right().Margins(top: 10).Bind(Switch.IsToggledProperty, nameof(ViewModel.SaveCard)).Row(3).Column(1));
            Content = gridLayout;
        }
        #endregion

        private void SetBindings()
        {
            // WhenAnyValue emits the current state as soon as it is subscribed, and Skip(1) drops
            // that first value so no message shows before the state changes. A Failed state shows
            // the validation's Description, read at that moment. Any other state sets the message
            // to null, which clears it.
            this.WhenAnyValue(x => x.ViewModel.NameOnCardValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .Subscribe(x => NameOnCardEntry.ValidationMessage = x ? ViewModel.NameOnCardValidation.Description : null);

            this.WhenAnyValue(x => x.ViewModel.CardNumberValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .Subscribe(x => CardNumberEntry.ValidationMessage = x ? ViewModel.CardNumberValidation.Description : null);

            this.WhenAnyValue(x => x.ViewModel.CardExpiryValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .Subscribe(x => CardExpiryEntry.ValidationMessage = x ? ViewModel.CardExpiryValidation.Description : null);

            this.WhenAnyValue(x => x.ViewModel.CVVValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .Subscribe(x => CvvEntry.ValidationMessage = x ? ViewModel.CVVValidation.Description : null);

            // The match is exact and case-sensitive. "Visa" shows only the Visa icon in TextColour
            // and makes the other icon Transparent, and "MasterCard" does the reverse. Any other
            // value, including null, falls to the default case, which returns both icons to the
            // neutral GreyBlue.
            this.WhenAnyValue(x => x.ViewModel.CardIssuer)
                .Subscribe(x =>
                {
                    switch (x)
                    {
                        case "Visa":
                            visaIcon.TextColor = Styles.AppColours.TextColour;
                            mastercardIcon.TextColor = Color.Transparent;
                            break;
                        case "MasterCard":
                            mastercardIcon.TextColor = Styles.AppColours.TextColour;
                            visaIcon.TextColor = Color.Transparent;
                            break;
                        default:
                            visaIcon.TextColor = Styles.AppColours.GreyBlue;
                            mastercardIcon.TextColor = Styles.AppColours.GreyBlue;
                            break;
                    }
                });
        }
    }
}
