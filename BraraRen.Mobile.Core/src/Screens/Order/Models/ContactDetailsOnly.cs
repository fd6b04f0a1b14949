/*
 * Holds an order's contact name, email and phone, either empty or copied from an OrderConsignment,
 * and reports whether all four fields are well-formed or all blank.
 */
using System;
using System.Text.RegularExpressions;
using BraraRen.Mobile.Core.Extensions;
using ShoppingApi.Shared.DTO.Order;

namespace BraraRen.Mobile.Core.Screens.Order.Models
{
    public record ContactDetailsOnly
    {
        /// <summary>
        /// Created once on first use and shared by all instances; matches 04, or 61 4 with an
        /// optional leading plus and optional space, then eight digits each optionally preceded by
        /// a space or dash, e.g. 0412 345-678.
        /// </summary>
        private static Lazy<Regex> _mobileRegexValidator = new(() => new Regex(@"^(?:\+?61 ?4|04)(?:[ -]?[0-9]){8}$"));

        public ContactDetailsOnly()
        {
        }

        public ContactDetailsOnly(OrderConsignment other)
        {
            GivenName = other.GivenName;
            FamilyName = other.FamilyName;
            Email = other.Email;
            Phone = other.Phone;
        }

        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }

        /// <summary>
        /// Phone's blank check runs before the regex because Regex.IsMatch throws on null.
        /// </summary>
        public bool Valid =>
         !string.IsNullOrWhiteSpace(GivenName) &&
            !string.IsNullOrWhiteSpace(FamilyName) &&
            Email.IsValidEmail() &&
            !string.IsNullOrWhiteSpace(Phone) && _mobileRegexValidator.Value.IsMatch(Phone);

        public bool IsEmpty =>
            string.IsNullOrWhiteSpace(GivenName) &&
            string.IsNullOrWhiteSpace(FamilyName) &&
            string.IsNullOrWhiteSpace(Email) &&
            string.IsNullOrWhiteSpace(Phone);
    }
}
