/*
 * Defines the JSON body for submitting an order and maps each property to a snake_case name. Most
 * optional fields are left out of the output when null. OrderId, IpAddress, IpCountry,
 * BurnLoyaltyPoints and StoreId have no per-property ignore rule.
 */
using ShoppingApi.Shared.DTO.DeliveryOptions;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Order;

public record SubmitOrderRequest
{
    [JsonPropertyName("bill_to")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public OrderConsignment? BillTo { get; set; }

    [JsonPropertyName("customer_id")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? CustomerId { get; set; }

    [JsonPropertyName("delivery_provider")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? DeliveryProvider { get; set; }

    [JsonPropertyName("delivery_option")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public DeliveryOptionDTO? DeliveryOption { get; set; }

    /// <summary>
    /// JsonElement? holds provider-specific JSON of any shape without a fixed type, and it is
    /// omitted when null.
    /// </summary>
    [JsonPropertyName("delivery_provider_data")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public JsonElement? DeliveryProviderData { get; set; }

    /// <summary>
    /// Without an ignore condition, a null value here is written as JSON null unless the serializer
    /// options drop nulls globally.
    /// </summary>
    [JsonPropertyName("order_id")]
    public string? OrderId { get; set; }

    [JsonPropertyName("ip_address")]
    public string? IpAddress { get; set; }

    [JsonPropertyName("ip_country")]
    public string? IpCountry { get; set; }

    [JsonPropertyName("loyalty_card_number")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? LoyaltyCardNumber { get; set; }

    /// <summary>
    /// A non-nullable bool is always serialized, and it reads as false when the field is absent on
    /// input.
    /// </summary>
    [JsonPropertyName("burn_loyalty_points")]
    public bool BurnLoyaltyPoints { get; set; }

    [JsonPropertyName("notes")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Notes { get; set; }

    /// <summary>
    /// A nullable bool keeps "not specified" (null, omitted) apart from an explicit false.
    /// </summary>
    [JsonPropertyName("override_substitution_preference")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? OverrideSubstitutionPreference { get; set; }

    [JsonPropertyName("payment_method")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? PaymentMethod { get; set; }

    /// <summary>
    /// Like DeliveryProviderData, it carries raw JSON whose shape depends on PaymentMethod.
    /// </summary>
    [JsonPropertyName("payment_method_data")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public JsonElement? PaymentMethodData { get; set; }

    [JsonPropertyName("request_callback")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? RequestCallback { get; set; }

    [JsonPropertyName("ship_to")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public OrderConsignment? ShipTo { get; set; }

    [JsonPropertyName("source")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Source { get; set; }

    /// <summary>
    /// Like OrderId, a null StoreId is still written.
    /// </summary>
    [JsonPropertyName("store_id")]
    public string? StoreId { get; set; }
}
