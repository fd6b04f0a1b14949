/*
 * Reports the result of synchronising one customer's active script list. It names the list and
 * customers involved, says whether it succeeded, and counts scripts in total and by kind of
 * change.
 */
using System;

namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record SynchroniseCustomerAslOutcomeDTO
{
    public String? AslId { get; set; }

    public String? CustomerId { get; set; }

    public String? ForCustomerId { get; set; }

    public bool Success { get; set; }

    public int TotalScriptsCount { get; set; }

    public int AddedScriptsCount { get; set; }

    public int RemovedScriptsCount { get; set; }

    public int ChangedScriptsCount { get; set; }

    public int UnchangedScriptsCount { get; set; }
}
