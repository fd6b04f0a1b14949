using ShoppingApi.Shared.DTO.Order;

namespace BraraRen.DTO.Order;

/// <summary>
/// This method can be called to perform an action against a customer's order
/// </summary>
public record PerformOrderActionRequestDTO : PerformOrderActionRequest
{
}
