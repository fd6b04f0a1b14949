/*
 * Wraps a user profile in a response; the profile may be null.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.User {
    public record GetUserProfileResponseDTO {

        public UserProfileDTO? Profile { get; set; }
    }
}
