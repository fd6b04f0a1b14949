/*
 * Valid brand, category and condition filter values, each held as a set of DTOs under snake_case
 * JSON names.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product;

public record GetProductListResponseMetaListFilters
{
    [JsonPropertyName("brands")]
    public HashSet<ProductBrandDTO> Brands { get; set; }

    [JsonPropertyName("categories")]
    public HashSet<ProductCategoryDTO> Categories { get; set; }

    [JsonPropertyName("conditions")]
    public HashSet<ProductConditionDTO> Conditions { get; set; }

    /// <summary>
    /// All three sets start empty rather than null, so a freshly built instance can be read or
    /// filled without null checks.
    /// </summary>
    public GetProductListResponseMetaListFilters()
    {
        Brands = new HashSet<ProductBrandDTO>();
        Categories = new HashSet<ProductCategoryDTO>();
        Conditions = new HashSet<ProductConditionDTO>();
    }
}
