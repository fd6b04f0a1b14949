/*
 * Request body for a product list call: three caller identifiers under snake_case JSON names, with
 * the filter, paging and sort settings nested in Parameters.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product;

public record GetProductListRequest
{
    [JsonPropertyName("app_identifier")]
    public string? AppIdentifier { get; set; }

    [JsonPropertyName("user_account_identifier")]
    public string? UserAccountIdentifier { get; set; }

    [JsonPropertyName("device_identifier")]
    public string? DeviceIdentifier { get; set; }

    [JsonPropertyName("parameters")]
    public GetProductListRequestParameters? Parameters { get; set; }
}
