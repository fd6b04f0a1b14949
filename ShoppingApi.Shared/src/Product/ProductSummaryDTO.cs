/*
 * Describes one product for JSON output under snake_case keys, nesting the brand and extensions
 * records. Optional fields marked to be skipped when null drop out of the written JSON entirely,
 * while the other fields appear even when empty or null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Text.Json;

namespace ShoppingApi.Shared.DTO.Product;

public record ProductSummaryDTO
{
    [JsonPropertyName("brand")] public ProductBrandDTO? Brand { get; set; }
    /// <summary>
    /// Starts as an empty set, so it serializes as an empty array rather than null when no
    /// categories are added.
    /// </summary>
    [JsonPropertyName("categories")] public HashSet<ProductCategoryDTO> Categories { get; set; } = new();
    
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("disclaimers")]
    public Dictionary<string, string>? Disclaimers { get; set; }
    
    [JsonPropertyName("extensions")] public ProductSummaryExtensionsDTO? Extensions { get; set; }
   
    [JsonPropertyName("product_id")] public string? ProductId { get; set; }
    /// <summary>
    /// Like Categories, it starts empty and is always written, as an empty object when nothing is
    /// added.
    /// </summary>
    [JsonPropertyName("images")] public Dictionary<string, string> Images { get; set; } = new();
    
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("max_purchase_quantity")]
    public int? MaxPurchaseQuantity { get; set; }
    
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("min_purchase_quantity")]
    public int? MinPurchaseQuantity { get; set; }
    
    [JsonPropertyName("name")] public string? Name { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("rating")] public decimal? Rating { get; set; }

    /// <summary>
    /// System.Text.Json writes the integer keys as JSON property-name strings, for example a count
    /// of 12 for rating 5 becomes {"5": 12}.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("rating_distribution")] public Dictionary<int, int>? RatingDistribution { get; set; }
    
    [JsonPropertyName("sku")] public string? Sku { get; set; }
    [JsonPropertyName("slug")] public string? Slug { get; set; }
    
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("upc")] public string? Upc { get; set; }
    
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("hqid")] public string? Hqid { get; set; }
    
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("mnpn")] public string? Mnpn { get; set; }
}
