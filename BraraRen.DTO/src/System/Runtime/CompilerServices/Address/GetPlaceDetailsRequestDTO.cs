/*
 * Asks for one place's details by id, optionally with a session and the source suggestion.
 */
namespace BraraRen.DTO.Address;

public record GetPlaceDetailsRequestDTO
{
    public string PlaceId { get; set; } = null!;
    public string? SessionId { get; set; }
    public AddressSuggestionDTO? RelatedSuggestion { get; set; }
}
