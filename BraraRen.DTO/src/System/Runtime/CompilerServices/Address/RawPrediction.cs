/*
 * Holds the full description text of a suggestion's raw prediction.
 */
namespace BraraRen.DTO.Address;

public record RawPrediction
{
    public string Description { get; set; } = null!;
}
