/*
 * Request for the feedback prompt; it carries no fields.
 */
namespace BraraRen.DTO.User;

public record GetFeedbackRequestRequestDTO
{
}
