/*
 * Wraps summary items in a list that starts empty, not null.
 */
using System.Collections.Generic;

namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record GetCustomerAslsSummaryResponseDTO
{
    public List<CustomerAslSummaryItemDTO> Items { get; set; } = new();
}
