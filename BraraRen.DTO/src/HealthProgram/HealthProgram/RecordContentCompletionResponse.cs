/*
 * Empty reply to a content completion request, with no fields.
 */
#nullable enable
namespace BraraRen.DTO.HealthProgram.HealthProgram;
public record RecordContentCompletionResponse
{
}
