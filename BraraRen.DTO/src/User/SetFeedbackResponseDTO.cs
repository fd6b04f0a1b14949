/*
 * Empty response record, so a feedback reply carries no data.
 */
namespace BraraRen.DTO.User {
    public record SetFeedbackResponseDTO {}
}
