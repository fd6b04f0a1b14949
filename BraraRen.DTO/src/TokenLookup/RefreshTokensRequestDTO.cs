/*
 * Field-less request record for refreshing tokens; it carries no data.
 */
namespace BraraRen.DTO.TokenLookup;

public record RefreshTokensRequestDTO
{
}
