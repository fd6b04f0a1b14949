/*
 * Echoes the query and reference coordinate; Suggestions starts as an empty list, not null, so
 * callers can add to it directly.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.Address;

public record GetAddressSuggestionResponseDTO
{
    public string Query { get; set; } = null!;
    public AddressSuggestionReferenceCoordinate? ReferenceCoordinate { get; set; }
    public List<AddressSuggestionDTO> Suggestions { get; set; } = new List<AddressSuggestionDTO>();
}
