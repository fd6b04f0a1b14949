/*
 * One address suggestion: a place id, its main text and a raw description.
 */
namespace BraraRen.DTO.Address;

public record AddressSuggestionDTO
{
    public string PlaceId { get; set; } = null!;
    public AddressSuggestionComponent MainText { get; set; } = null!;
    public RawPrediction RawPrediction { get; set; } = null!;
}
