/*
 * Says whether to ask for feedback and of which kind, using snake_case JSON names.
 */
namespace BraraRen.DTO.User;
using System.Text.Json.Serialization;

public record GetFeedbackRequestResponseDTO
{
    [JsonPropertyName("feedback_request_kind")]
    public string FeedbackRequestKind { get; set; } = null!;
    [JsonPropertyName("should_request_feedback")]
    public bool ShouldRequestFeedback { get; set; }
}
