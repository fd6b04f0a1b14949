/*
 * Feedback payload with snake_case JSON keys, where each property is left out of the written JSON
 * when it is null.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.User {
    public record FeedbackDTO {

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("can_contact")]
        public bool? CanContact { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("comments")]
        public string? Comments { get; set; }
    }
}
