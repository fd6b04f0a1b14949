/*
 * Shows one address section, either delivery or billing, on the checkout screen. The constructor
 * fixes which kind it shows and builds a heading, a tappable address frame and a "Change"/"Update"
 * link. Tapping the frame or the link executes the supplied command with that kind as the
 * parameter. For delivery there is also a switch, and its changes go to an optional callback.
 * SetData redraws the texts, colours and visibility from the current address, the order's actual
 * consignment kind and the delivery-is-billing flag. It must be called after construction, because
 * until then the address label and link have no text.
 */
using System;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using DynamicData;
using ShoppingApi.Shared.Enum;
using ShoppingApi.Shared.DTO.Order;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
// zid-ignore:CSS003
// zid-ignore:CSS008    
    public class AddressDetailsView : Grid
    {
        /// <summary>
        /// Fixed at construction. SetData compares it with the order's actual kind to decide
        /// whether this section shows.
        /// </summary>
        private readonly OrderConsignmentKind _consignmentKind;
        /// <summary>
        /// May be null. The handler uses ?.Invoke, so switch changes are then ignored.
        /// </summary>
        private readonly Action<bool> _updateDeliveryAddressIsBillingAddress;

        public Label DeliveryAddressIsBillingAddressLabel;
        public Switch DeliveryAddressIsBillingAddressToggle;
        public Label AddressLabel;
        public Label EditAddressButton;
        public Frame AddressFrame;
        private CheckoutSectionHeading SectionHeading;

        public AddressDetailsView(OrderConsignmentKind kind, ICommand updateCommand, Action<bool> updateDeliveryAddressIsBillingAddress = null)
        {
            _updateDeliveryAddressIsBillingAddress = updateDeliveryAddressIsBillingAddress;
            _consignmentKind = kind;
            RowSpacing = 0;

            // Delivery gets a star column for the label and an auto column for the switch. Billing
            // defines no columns.
            if(kind == OrderConsignmentKind.Delivery)
            {
                ColumnDefinitions = Columns.Define(Star, Auto);
            }

            // Row 0 holds the heading, with the edit link right-aligned in the same row. Row 1
            // holds the address frame, and row 2 holds the delivery-is-billing label and switch.
            RowDefinitions = Rows.Define(Auto, Auto, Auto);

            // GetChildren reads _consignmentKind for the heading's column span, so the field must
            // already be assigned above.
            Children.AddRange(GetChildren(kind, updateCommand));
        }

        /// <summary>
        /// Forwards the switch's new value. Setting IsToggled in SetData also raises Toggled when
        /// the value changes, so the callback runs then too.
        /// </summary>
        private void DeliveryAddressIsBillingAddressToggled(object sender, ToggledEventArgs e)
        {
            _updateDeliveryAddressIsBillingAddress?.Invoke(e.Value);
        }

        // zid-ignore:CSS009
        private System.Collections.Generic.IEnumerable<View> GetChildren(OrderConsignmentKind ck, ICommand updateCommand)
        {
            // Both the label and the switch are built for every kind, but only the delivery kind
            // starts them visible. SetData can hide them again when there is no address.
            return new View[]
            {
                new CheckoutSectionHeading { Text = ck == OrderConsignmentKind.Delivery ? "Delivery details" : "Billing details" }.Top().Row(0)
                    .Column(0, _consignmentKind == OrderConsignmentKind.Delivery ? 2 : 1).Assign(out SectionHeading),
                new Label { IsVisible = ck == OrderConsignmentKind.Delivery, Text = "My delivery address is also my billing address", 
                        FontSize = 16, FontFamily = "Regular"}.Column(0).Row(2).TextCenterVertical().CenterVertical().Assign(out DeliveryAddressIsBillingAddressLabel),
                new Switch { IsVisible = ck == OrderConsignmentKind.Delivery}.Column(1).Row(2).Right().CenterVertical().Invoke( x => x.Toggled += DeliveryAddressIsBillingAddressToggled).Assign(out DeliveryAddressIsBillingAddressToggle),
                new Frame { HasShadow = false, Padding = 0, 
                    CornerRadius = 6,
                    BackgroundColor = Styles.Instance.AppColours.SELREFENRedLight,
                    Content = new Label { BackgroundColor = Styles.Instance.AppColours.SELREFENRedLight, FontSize = 16, Padding = new Thickness(4.0, 14.0), HorizontalTextAlignment = TextAlignment.Center}.Assign(out AddressLabel),
                }
                .Margins(4, 4, 4, 10)
                .Column(0, 2)
                .Row(1)
                .TapGesture(gr => gr.Tapped += (a, b) => updateCommand.Execute(ck))
                .Assign(out AddressFrame),
                new Label { FontSize = 16, TextColor = Styles.Instance.AppColours.Accent, TextDecorations = TextDecorations.Underline }.Column(0, 2).Right().TapGesture(gr => gr.Tapped += (a, b) => updateCommand.Execute(ck)).Assign(out EditAddressButton)
            };
        }

// zid-ignore:CSS007
        public void SetData(OrderConsignmentKind actualOrderConsignmentKind, OrderConsignment maybeAddress, bool myDeliveryAddressIsAlsoMyBillingAddress = false)
        {
            // Picks the first matching case. A missing delivery address gets a red prompt. A
            // missing billing address gets a billing prompt. A delivery address shows normally.
            // Any other address with invalid contact details shows in red with "Update".
            // Everything else shows normally with "Change".
            if (maybeAddress == null && _consignmentKind == OrderConsignmentKind.Delivery)
            {
                AddressLabel.Text = "Tap here to set your delivery address to determine delivery options";
                EditAddressButton.Text = "";
                EditAddressButton.TextColor = Styles.Instance.AppColours.SELREFENRed;
                AddressLabel.TextColor = Styles.Instance.AppColours.SELREFENRed;
                AddressLabel.BackgroundColor = Styles.Instance.AppColours.SELREFENRedLight;
                AddressLabel.HorizontalTextAlignment = TextAlignment.Center;
                AddressLabel.Padding = new Thickness(4.0, 14.0);
                AddressFrame.Margin = new Thickness(4, 4, 4, 10);
                // Without a delivery address, the delivery-is-billing choice is hidden until an
                // address exists.
                DeliveryAddressIsBillingAddressToggle.IsVisible = false;
                DeliveryAddressIsBillingAddressLabel.IsVisible = false;
            }
            else if (maybeAddress == null && _consignmentKind == OrderConsignmentKind.Billing)
            {
                AddressLabel.Text = "Tap here to set your billing details";
                EditAddressButton.Text = "";
                EditAddressButton.TextColor = Styles.Instance.AppColours.SELREFENRed;
                AddressLabel.TextColor = Styles.Instance.AppColours.SELREFENRed;
                AddressLabel.BackgroundColor = Styles.Instance.AppColours.SELREFENRedLight;
                AddressLabel.HorizontalTextAlignment = TextAlignment.Center;
                AddressLabel.Padding = new Thickness(4.0, 14.0);
                // Unlike the delivery branch, this does not touch the switch or its label.
                AddressFrame.Margin = new Thickness(4, 4, 4, 10);
            }
            else if (maybeAddress != null && _consignmentKind == OrderConsignmentKind.Delivery)
            {
                // Delivery addresses are shown in normal colours without a contact-details check,
                // because this branch comes before the validity test.
                DeliveryAddressIsBillingAddressToggle.IsVisible = true;
                DeliveryAddressIsBillingAddressLabel.IsVisible = true;
                AddressLabel.Text = maybeAddress.ToAddressString(14);
                AddressLabel.TextColor = Styles.Instance.AppColours.TextColour;
                AddressLabel.HorizontalTextAlignment = TextAlignment.Start;
                AddressLabel.Padding = new Thickness(0, 10.0);
                EditAddressButton.Text = "Change";
                EditAddressButton.TextColor = Styles.Instance.AppColours.Accent;
                AddressFrame.BackgroundColor = Styles.Instance.AppColours.BackgroundColour;
                AddressLabel.BackgroundColor = Styles.Instance.AppColours.BackgroundColour;
                AddressFrame.Margin = new Thickness(0);
                DeliveryAddressIsBillingAddressLabel.BackgroundColor = Styles.Instance.AppColours.BackgroundColour;
            }
            else if (maybeAddress != null && !maybeAddress.ContactDetailsAreValid())
            {
                // A delivery view with an address never reaches this branch, since the previous
                // branch takes it first.
                AddressLabel.Text = maybeAddress.ToAddressString(14);
                AddressLabel.TextColor = Styles.Instance.AppColours.SELREFENRed;
                AddressLabel.HorizontalTextAlignment = TextAlignment.Start;
                AddressLabel.Padding = new Thickness(0, 10.0);
                EditAddressButton.Text = "Update";
                EditAddressButton.TextColor = Styles.Instance.AppColours.SELREFENRed;
                AddressFrame.BackgroundColor = Styles.Instance.AppColours.BackgroundColour;
                AddressLabel.BackgroundColor = Styles.Instance.AppColours.BackgroundColour;
                AddressFrame.Margin = new Thickness(0);
                DeliveryAddressIsBillingAddressLabel.BackgroundColor = Styles.Instance.AppColours.BackgroundColour;
            }
            else
            {
                // This branch reads maybeAddress without a null check. It relies on the earlier
                // branches having handled every null case for the kind this view was built with.
                AddressLabel.Text = maybeAddress.ToAddressString(14);
                AddressLabel.TextColor = Styles.Instance.AppColours.TextColour;
                AddressLabel.HorizontalTextAlignment = TextAlignment.Start;
                AddressLabel.Padding = new Thickness(0, 10.0);
                EditAddressButton.Text = "Change";
                EditAddressButton.TextColor = Styles.Instance.AppColours.Accent;
                AddressFrame.BackgroundColor = Styles.Instance.AppColours.BackgroundColour;
                AddressLabel.BackgroundColor = Styles.Instance.AppColours.BackgroundColour;
                AddressFrame.Margin = new Thickness(0);
                DeliveryAddressIsBillingAddressLabel.BackgroundColor = Styles.Instance.AppColours.BackgroundColour;
            }

            // For example, a billing view when the actual kind is Delivery shows only if the flag
            // is false, so the user can enter a separate billing address. With the flag true, it
            // hides. A view whose kind equals the actual kind always shows. A delivery view whose
            // kind differs from the actual kind hides.
            var hasContent = _consignmentKind == actualOrderConsignmentKind || (_consignmentKind == OrderConsignmentKind.Billing && myDeliveryAddressIsAlsoMyBillingAddress == false);

            // The address frame itself is not hidden here, only its label, the heading and the
            // edit link.
            SectionHeading.IsVisible = hasContent;
            AddressLabel.IsVisible = hasContent;
            EditAddressButton.IsVisible = hasContent;
            // This can raise Toggled, and with it the update callback, when the stored value
            // differs from the switch's current state.
            DeliveryAddressIsBillingAddressToggle.IsToggled = myDeliveryAddressIsAlsoMyBillingAddress;
            DeliveryAddressIsBillingAddressLabel.BackgroundColor = Styles.Instance.AppColours.BackgroundColour;
            // Runs after the branch above, so it overrides the frame colour set there. For
            // example, a delivery address with the flag false still gets the light red frame, even
            // though the branch set BackgroundColour.
            AddressFrame.BackgroundColor = myDeliveryAddressIsAlsoMyBillingAddress ? Styles.Instance.AppColours.BackgroundColour : Styles.Instance.AppColours.SELREFENRedLight;
            // Greys the delivery-is-billing label while the switch is off and uses normal text
            // colour while it is on.
            DeliveryAddressIsBillingAddressLabel.TextColor = myDeliveryAddressIsAlsoMyBillingAddress ? Styles.Instance.AppColours.TextColour : Styles.Instance.AppColours.GreyWeb;
        }
    }
}
