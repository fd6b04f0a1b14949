/*
 * Response from adding a token, returning the resulting prescription id, if any.
 */
namespace BraraRen.DTO.TokenLookup;

public record AddTokenToListResponseDTO
{
    public string? PrescriptionId { get; set; }
}
