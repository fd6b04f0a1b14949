/*
 * Holds extra product flags and codes nested under a summary's extensions key. False flags and
 * null strings are left out of the written JSON, so a newly constructed instance serializes as an
 * empty object.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product;

public record ProductSummaryExtensionsDTO
{
    /// <summary>
    /// Conditions and Keywords are never read from or written to JSON; they exist only in memory
    /// and start as empty sets.
    /// </summary>
    [JsonIgnore] public HashSet<ProductConditionDTO> Conditions { get; set; } = new();
    [JsonIgnore] public HashSet<string> Keywords { get; set; } = new();
    
    /// <summary>
    /// WhenWritingDefault drops each of these booleans when it is false, so a reader sees the key
    /// absent, not false, for an unset flag.
    /// </summary>
    [JsonPropertyName("in_store_only")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)] 
    public bool InStoreOnly { get; set; } 
    
    [JsonPropertyName("is_ndss_product")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)] 
    public bool IsNdssProduct { get; set; } 
    
    [JsonPropertyName("is_pharmacist_only")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)] 
    public bool IsPharmacistOnly { get; set; } 
    
    [JsonPropertyName("is_practitioner_only")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)] 
    public bool IsPractitionerOnly { get; set; } 
    
    [JsonPropertyName("is_taxable")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)] 
    public bool IsTaxable { get; set; } 
    
    /// <summary>
    /// Typed non-nullable but initialised to null, so it is omitted from the output until a value
    /// is assigned.
    /// </summary>
    [JsonPropertyName("ndss_product_code")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] 
    public string NdssProductCode { get; set; } = null!;

    [JsonPropertyName("tga_schedule")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] 
    public string TgaSchedule { get; set; } = null!;

    [JsonPropertyName("sponsor_page_location")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] 
    public string? SponsorPageLocation { get; set; }

    [JsonPropertyName("sponsor_page_view_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] 
    public string? SponsorPageViewId { get; set; }

    [JsonPropertyName("sponsor_ad_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] 
    public string? SponsorAdId { get; set; }
}
