/*
 * Empty request record, so a profile request sends no fields.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.User {
    public record GetUserProfileRequestDTO { }
}
