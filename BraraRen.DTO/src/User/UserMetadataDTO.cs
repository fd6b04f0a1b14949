/*
 * Personal details of a user. Every field is nullable, so an absent value stays null rather than
 * taking a default; date of birth uses NodaTime's LocalDate, a date with no time or zone.
 */
using NodaTime;
using NodaTime.Serialization.SystemTextJson;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.User {
    public class UserMetadataDTO {

        public string? GivenName { get; set; }

        public string? Surname { get; set; }

        public Gender? Gender { get; set; }

        public LocalDate? DateOfBirth { get; set; }

        public string? MobileNumber { get; set; }

        public string? ContactEmail { get; set; }

        public string? RewardsNumber { get; set; }

    }
}
