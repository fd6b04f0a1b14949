/*
 * Filter, paging and sort settings for a product list request, serialized with snake_case names.
 * Optional filters are left out of the JSON when null, while Page, PageSize, SortBy and
 * SortDirection are always written, with their defaults if unset. PageSizeOverride is ignored by
 * the serializer in both directions, so it never reaches the JSON.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product;

public record GetProductListRequestParameters
{
    /// <summary>
    /// Null means no availability filter, and the key is then omitted from the output instead of
    /// being written as null.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("availability")]
    public string? Availability { get; set; }

    /// <summary>
    /// Being a set, it drops duplicate brand names, so the same brand added twice is sent once.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("brands")]
    public HashSet<string>? Brands { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("categories")]
    public HashSet<string>? Categories { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("conditions")]
    public HashSet<string>? Conditions { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("on_sale")]
    public bool? OnSale { get; set; }

    /// <summary>
    /// Defaults to 0 when not set, since uint cannot be null.
    /// </summary>
    [JsonPropertyName("page")]
    public uint Page { get; set; }

    [JsonPropertyName("page_size")]
    public uint PageSize { get; set; } = 100;

    // Used to pass in a different page size from the `PageSize` default
    [JsonIgnore(Condition = JsonIgnoreCondition.Always)]
    [JsonPropertyName("page_size")]
    public uint? PageSizeOverride { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("query")]
    public string? Query { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("sku")]
    public string? Sku { get; set; }

    /// <summary>
    /// When left unset, results are sorted by name in ascending order.
    /// </summary>
    [JsonPropertyName("sort_by")]
    public string SortBy { get; set; } = "name";

    [JsonPropertyName("sort_direction")]
    public string SortDirection { get; set; } = "asc";

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("store_id")]
    public string? StoreId { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("store_id_source")]
    public string? StoreIdSource { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("upc")]
    public string? Upc { get; set; }
}
