/*
 * Every member is nullable and skipped when null, so a consignment with only Kind and Postcode set
 * serialises to just the "kind" and "postcode" keys. Reading JSON that lacks a key leaves that
 * member null.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Order;

/// <summary>
/// A party of an order (bill_to or ship_to): contact details and an address. Kind holds an
/// OrderConsignmentKind name. Null properties are left out of the JSON.
/// </summary>
public record OrderConsignment
{
    /// <summary>
    /// This holds an OrderConsignmentKind name as plain text, so a name the enum lacks still reads
    /// without error.
    /// </summary>
    [JsonPropertyName("kind")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Kind { get; set; }

    [JsonPropertyName("label")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Label { get; set; }

    [JsonPropertyName("given_name")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? GivenName { get; set; }

    [JsonPropertyName("family_name")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? FamilyName { get; set; }

    /// <summary>
    /// Each contact detail can be absent on its own, so a party may carry an email with no phone.
    /// </summary>
    [JsonPropertyName("email")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Email { get; set; }

    [JsonPropertyName("phone")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Phone { get; set; }

    /// <summary>
    /// The address runs from line1 to line3, and unused lines stay null and are not written.
    /// </summary>
    [JsonPropertyName("line1")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Line1 { get; set; }

    [JsonPropertyName("line2")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Line2 { get; set; }

    [JsonPropertyName("line3")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Line3 { get; set; }

    [JsonPropertyName("locality")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Locality { get; set; }

    [JsonPropertyName("region")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Region { get; set; }

    [JsonPropertyName("postcode")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Postcode { get; set; }

    [JsonPropertyName("country")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Country { get; set; }

    /// <summary>
    /// Lat and Lng are decimals, which keep the JSON number's digits exactly instead of rounding
    /// through a double, and either may be absent.
    /// </summary>
    [JsonPropertyName("lat")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? Lat { get; set; }

    [JsonPropertyName("lng")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? Lng { get; set; }
}
