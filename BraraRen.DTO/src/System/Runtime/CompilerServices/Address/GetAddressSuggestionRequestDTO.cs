/*
 * Asks for suggestions for a query, optionally with a session id and a reference coordinate.
 */
namespace BraraRen.DTO.Address;

public record GetAddressSuggestionRequestDTO
{
    public string? SessionId { get; set; }
    public string Query { get; set; } = null!;
    public AddressSuggestionReferenceCoordinate? ReferenceCoordinate { get; set; }
}
