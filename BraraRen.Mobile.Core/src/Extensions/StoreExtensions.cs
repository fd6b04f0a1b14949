/*
 * Builds display text from store, order and payment DTOs. Store addresses become FormattedString
 * spans for labels, an order consignment becomes newline-joined plain text with blank parts
 * dropped, and card numbers are masked. Each method is a standalone extension with no shared
 * state.
 */
using BraraRen.DTO.StoreLookup;
using ShoppingApi.Shared.DTO.Order;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using System.Linq;
using CustomerApi.Shared.DTO;

namespace BraraRen.Mobile.Core.Extensions
{
    public static class StoreExtensions
    {
        public static FormattedString ToFormattedAddressString(this StoreStubDTO store, double fontSize = 14d)
        {
            // Trim removes the line break when line 2 is empty, for example "1 Main St\r\n"
            // becomes "1 Main St".
            var line1_2 = (store.AddressLine1 + "\r\n" + store.AddressLine2).Trim();
            // With a second address line the text spans two lines, e.g. "1 Main St\r\nUnit 2,
            // Carlton VIC 3053".
            var line3 = line1_2 + $", {store.Suburb} {store.State} {store.Postcode}";

            // The name and the break share the semibold font, so the name reads as a heading line
            // above the regular address; every span uses the same fontSize.
            return new FormattedString
            {
                Spans =
                {
                    new Span
                    {
                        Text = store.StoreName,
                        FontFamily = "Semibold",
                        FontSize = fontSize
                    },
                    new Span
                    {
                        Text = "\r\n",
                        FontFamily = "Semibold",
                        FontSize = fontSize
                    },
                    new Span
                    {
                        Text = line3,
                        FontFamily = "Regular",
                        FontSize = fontSize
                    },
                }
            };
        }
        
        /// <summary>
        /// The same address text as ToFormattedAddressString, as one regular span with no name
        /// line.
        /// </summary>
        public static FormattedString ToFormattedAddressStringWithoutStoreName(this StoreStubDTO store, double fontSize = 14d)
        {
            var line1_2 = (store.AddressLine1 + "\r\n" + store.AddressLine2).Trim();
            var line3 = line1_2 + $", {store.Suburb} {store.State} {store.Postcode}";

            return new FormattedString
            {
                Spans =
                {
                    new Span
                    {
                        Text = line3,
                        FontFamily = "Regular",
                        FontSize = fontSize
                    },
                }
            };
        }

        /// <summary>
        /// fontSize is not used here; the result is plain text.
        /// </summary>
        public static string ToAddressString(this OrderConsignment address, double fontSize = 14d)
        {
            if (address == null)
            {
                // A null address gives placeholder text rather than throwing.
                return "{not set}";
            }

            // With both names empty this is " ", which the whitespace filter below drops.
            var name = address.GivenName + " " + address.FamilyName;
            // Line2 comes before Line1 here, and Trim drops the joining space when either is
            // empty.
            var line1_2 = (address.Line2 + " " + address.Line1).Trim();
            var line3 = address.Locality + " " + address.Region + " " + address.Postcode;
            // With no email, Trim removes the leading break, e.g. "\r\n0400 000 000" becomes "0400
            // 000 000".
            var line4 = (address.Email + "\r\n" + (string.IsNullOrEmpty(address.Phone) ? "(No Mobile Number)" : address.Phone)).Trim();
            // A blank line separates contact details from the address only when there is some
            // address text.
            var shouldAddSpace = !string.IsNullOrWhiteSpace(line1_2 + line3);

            // Null or whitespace parts, such as a missing Label or Line3, are left out before the
            // join. The "\r\n" prefix on line4 plus the join's newline gives the blank line.
            return string.Join(System.Environment.NewLine, new[]{
                address.Label,
                name,
                address.Line3,
                line1_2,
                line3,
                (shouldAddSpace ? "\r\n" : "") + line4,
            }.Where(x => !string.IsNullOrWhiteSpace(x))).Trim();
        }

        public static string GetMaskedCardNumber(this CreateOrderPaymentDTO payment)
        {
            // A null payment and a null card number both give null through the ?. chain.
            if (payment?.CardNumber == null)
            {
                return null;
            }

            // Numbers shorter than 12 characters would make Substring(12) throw, so they get a
            // fully masked value.
            if (payment.CardNumber.Length < 12)
            {
                return "••••";
            }

            // Shows everything from index 12 on, for example a 16-digit number shows its last 4
            // digits and a 19-digit number shows 7.
            return "•••• •••• •••• " + payment.CardNumber.Substring(12);
        }

        public static string StoreNameWithoutTWCM(this StoreCustomerDTO s)
        {
            // Replace removes every occurrence of the literal, case-sensitively, and Trim then
            // drops spaces left at the ends.
            return s.StoreName.Replace("MelveNor Zalretor", "").Trim();
        }

        public static string StoreNameWithoutSELRALIX(this StoreCustomerDTO s)
        {
            // The same for this literal.
            return s.StoreName.Replace("SELRALIX", "").Trim();
        }
    }
}
