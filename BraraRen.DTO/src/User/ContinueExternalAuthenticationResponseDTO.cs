/*
 * Response for continuing an external authentication: an outcome kind, a mobile user status, an
 * optional profile and an optional navigation override. It also holds a string dictionary that
 * starts empty rather than null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using BraraRen.DTO.Navigation;

namespace BraraRen.DTO.User {
    public class ContinueExternalAuthenticationResponseDTO {

        public ContinueExternalAuthenticationOutcomeKind OutcomeKind { get; set; }

        public MobileUserStatus MobileUserStatus { get; set; }

        public UserProfileDTO? UserProfile { get; set; }

        /// <summary>
        /// Serialized under the short JSON key "_nr" rather than the property name.
        /// </summary>
        [JsonPropertyName("_nr")]
        public NavigationRequestDTO? OverrideNavigationRequest { get; set; }

        public string? AMR { get; set; } // May be null

        public bool Deactivated { get; set; }

        public Dictionary<string, string> DynamicValues { get; set; } = new Dictionary<string, string>();
    }
}
