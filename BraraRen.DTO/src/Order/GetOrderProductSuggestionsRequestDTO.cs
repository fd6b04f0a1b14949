/*
 * Request for suggestions for the listed products within one store.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.Order
{
    public record GetOrderProductSuggestionsRequestDTO
    {
        public string? StoreId { get; set; }

        public List<string> ProductIds { get; set; } = [];
    }
}
