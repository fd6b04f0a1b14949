/*
 * A JSON shape for one product category, where each category can hold child categories of the same
 * type, so a whole category tree serializes as nested objects.
 */
namespace ShoppingApi.Shared.DTO.Product;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public record ProductCategoryDTO
{
    [JsonPropertyName("category_children")]
    public ICollection<ProductCategoryDTO>? CategoryChildren { get; set; }

    /// <summary>
    /// Unlike the other properties here, this one is left out of the output when it is null.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull), JsonPropertyName("category_icon")]
    public string? CategoryIcon { get; set; }

    [JsonPropertyName("category_name")]
    public string? CategoryName { get; set; }

    [JsonPropertyName("category_slug")]
    public string? CategorySlug { get; set; }
}
