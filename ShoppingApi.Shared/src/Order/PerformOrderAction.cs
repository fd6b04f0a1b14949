/*
 * Holds the JSON shapes for an order action call: the request, an error message, and response meta
 * that echoes the request back. The base request keeps its payload as a raw JsonElement. The
 * generic subclass hides that payload behind a typed T view that converts to and from the same
 * stored element on every access.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
namespace ShoppingApi.Shared.DTO.Order;

public record PerformOrderActionRequest
{
    /// <summary>
    /// Left out of the output when null.
    /// </summary>
    [JsonPropertyName("data")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public JsonElement? Data { get; set; }

    [JsonPropertyName("kind")]
    public virtual string Kind { get; set; }

    [JsonPropertyName("order_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string OrderId { get; set; }
    [JsonPropertyName("store_id")]
    public string StoreId { get; set; }

    [JsonPropertyName("user_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string UserId { get; set; }

    [JsonPropertyName("app_identifier")]
    public string AppIdentifier { get; set; }
    [JsonPropertyName("user_account_identifier")]
    public string UserAccountIdentifier { get; set; }
    [JsonPropertyName("device_identifier")]
    public string DeviceIdentifier { get; set; }
}

public record PerformOrderActionRequest<T>
    : PerformOrderActionRequest
{
    [JsonPropertyName("data")]
    public new T Data
    {
        get
        {
            if (base.Data == null)
            {
                // With no stored payload this is null for reference types and zero-valued for
                // structs.
                return default(T);
            }
            // Each read builds a new T, so edits to a returned object are lost unless assigned
            // back.
            return JsonSerializer.Deserialize<T>(base.Data.Value, default(JsonSerializerOptions));
        }
        set
        {
            // Assigning null stores a JSON null element, so base Data stops being null.
            base.Data = JsonSerializer.SerializeToElement(value, default(JsonSerializerOptions));
        }
    }  

    /// <summary>
    /// Lets callers write var (orderId, kind, data) = request; the payload is converted once here.
    /// </summary>
    public void Deconstruct(out string orderId, out string kind, out T data)
    {
        orderId = this.OrderId;
        kind = this.Kind;
        data = this.Data;
    }
}

public record PerformOrderActionResponseError
{
    [JsonPropertyName("message")]
    public string Message { get; set; }
}

public record PerformOrderActionResponseMeta {
    [JsonPropertyName("request")]
    public PerformOrderActionRequest Request { get; set; }
}
