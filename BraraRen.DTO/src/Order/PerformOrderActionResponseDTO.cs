using System.Text.Json.Serialization;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.DTO.DeliveryOptions;
using BraraRen.DTO.StoreLookup;

namespace BraraRen.DTO.Order;

/// <summary>
/// Response to perform an order action
/// </summary>
public record PerformOrderActionResponseDTO : PerformOrderActionResponse
{
    /// <summary>
    /// Fees for the order
    /// only set when creating an order, used to validate that fees haven't changed
    /// </summary>
    [JsonPropertyName("delivery_fees")]
    public DeliveryFeesDTO? DeliveryFees { get; set; }
    
    /// <summary>
    /// Details of the store associated with the order.
    /// Used when client needs to create an order
    /// </summary>
    public StoreStubDTO? Store { get; set; }
}
