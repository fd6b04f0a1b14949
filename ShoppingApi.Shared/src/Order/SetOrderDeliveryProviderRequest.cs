/*
 * Names a delivery provider for one order in one store, with optional provider-specific settings
 * passed through as raw JSON.
 */
namespace ShoppingApi.Shared.DTO.Order;

public record SetOrderDeliveryProviderRequest
{
    [System.Text.Json.Serialization.JsonPropertyName("delivery_provider")]
    public string DeliveryProvider
    {
        get;
        set;
    }
    [System.Text.Json.Serialization.JsonPropertyName("delivery_provider_data")]
    public System.Text.Json.JsonElement? DeliveryProviderData
    {
        get;
        set;
    }
    [System.Text.Json.Serialization.JsonPropertyName("order_id")]
    public string OrderId
    {
        get;
        set;
    }
    [System.Text.Json.Serialization.JsonPropertyName("store_id")]
    public string StoreId
    {
        get;
        set;
    }
}
