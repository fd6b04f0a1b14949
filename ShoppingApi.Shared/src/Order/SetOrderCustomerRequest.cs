/*
 * Carries the customer, order and store identifiers, read from and written as the snake_case JSON
 * fields, for a request that assigns a customer to an order.
 */
namespace ShoppingApi.Shared.DTO.Order;

public record SetOrderCustomerRequest
{
    [System.Text.Json.Serialization.JsonPropertyName("customer_id")]
    public string CustomerId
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
