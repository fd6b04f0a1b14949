/*
 * Extends the summary record with a set of labelled content sections.
 */
namespace ShoppingApi.Shared.DTO.Product;

using System.Collections.Generic;

public record ProductDetailsDTO : ProductSummaryDTO
{
    public HashSet<ProductDetailsContentDTO> Details { get; set; } = new();
}
