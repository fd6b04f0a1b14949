/*
 * Response record holding a success flag, an optional error and a list of per-item outcomes.
 */
using System.Collections.Generic;

namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record SynchroniseCustomerAslsResponseDTO
{
    public bool Success { get; set; }
    public string? Error { get; set; }
    /// <summary>
    /// Starts as an empty list, so a newly created response has non-null Results.
    /// </summary>
    public List<SynchroniseCustomerAslOutcomeDTO> Results { get; set; } = new List<SynchroniseCustomerAslOutcomeDTO>();
}
