/*
 * Carries a product's brand name and slug, written to JSON under snake_case keys.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product;

public record ProductBrandDTO
{
    [JsonPropertyName("brand_name")] public string? BrandName { get; set; }
    [JsonPropertyName("brand_slug")] public string? BrandSlug { get; set; }
}
