/*
 * Response holding product suggestions; the list starts empty, never null.
 */
using ShoppingApi.Shared.DTO.Product;
using System.Collections.Generic;

namespace BraraRen.DTO.Order
{
    public record GetOrderProductSuggestionsResponseDTO
    {
        public List<ProductSuggestionsDTO> Suggestions { get; set; } = [];
    }
}
