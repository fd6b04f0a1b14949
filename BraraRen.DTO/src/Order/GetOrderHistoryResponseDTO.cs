/*
 * Response listing purchases; it starts empty rather than null.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.Order
{
    public record GetOrderHistoryResponseDTO
    {
        public List<CustomerPurchaseSummaryDTO> Purchases { get; set; } = [];
    }
}
