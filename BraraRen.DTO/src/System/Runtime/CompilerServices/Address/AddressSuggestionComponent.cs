/*
 * Describe suggestion text with the matched spans (offset and length) and a reference
 * latitude/longitude pair.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.Address;

public record AddressSuggestionComponent
{
    public string Text { get; set; } = null!;
    public List<AddressSuggestionMatchDTO> Matches { get; set; } = new List<AddressSuggestionMatchDTO>();
}

public record AddressSuggestionMatchDTO(int Offset, int Length);

public record AddressSuggestionReferenceCoordinate(double Lat, double Lng);
