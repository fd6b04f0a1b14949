/*
 * Holds a product condition's name and slug under snake_case JSON names.
 */
namespace ShoppingApi.Shared.DTO.Product;

using System.Text.Json.Serialization;


public record ProductConditionDTO
{
    [JsonPropertyName("condition_name")]
    public string? ConditionName { get; set; }

    [JsonPropertyName("condition_slug")]
    public string? ConditionSlug { get; set; }
}
