/*
 * Empty response record signalling that the token refresh has completed.
 */
namespace BraraRen.DTO.TokenLookup;

public record RefreshTokensResponseDTO;
