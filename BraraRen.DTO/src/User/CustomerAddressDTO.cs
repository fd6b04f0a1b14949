/*
 * Mutable address record whose two computed properties build a multi-line display string from the
 * address parts. Country, Lat and Lng take no part in either string.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.User {
    public record CustomerAddressDTO {

        public string? Country { get; set; }

        public string? CustomerAddressId { get; set; }

        public string? Label { get; set; }

        public decimal? Lat { get; set; }

        public string? Line1 { get; set; }

        public string? Line2 { get; set; }

        public string? Line3 { get; set; }

        public decimal? Lng { get; set; }

        public string? Postcode { get; set; }

        public bool Primary { get; set; }

        public string? StateOrProvince { get; set; }

        public string? Suburb { get; set; }

        public string FormattedDescription {
            get {
                // Joins up to three lines with the platform newline: Line3, then Line2 and Line1
                // on one trimmed line, then suburb, state and postcode, with whitespace-only
                // entries dropped; for example Line2 "Unit 4" and Line1 "1 High St" give "Unit 4 1
                // High St". The last line is not trimmed, so missing parts can leave trailing
                // spaces.
                return string.Join(Environment.NewLine, new[] { Line3, ($"{Line2} {Line1}").Trim(), $"{Suburb} {StateOrProvince} {Postcode}" }.Where(x => !string.IsNullOrWhiteSpace(x)));
            }
        }

        public string FormattedDescriptionWithLabel {
            get {
                // Same as FormattedDescription with Label as the first line; a blank label is
                // skipped like any other blank part.
                return string.Join(Environment.NewLine, new[] { Label, Line3, ($"{Line2} {Line1}").Trim(), $"{Suburb} {StateOrProvince} {Postcode}" }.Where(x => !string.IsNullOrWhiteSpace(x)));
            }
        }

        public bool Deleted { get; set; }
    }
}
