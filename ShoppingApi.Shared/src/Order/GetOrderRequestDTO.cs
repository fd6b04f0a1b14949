/*
 * Identifies a single order to fetch by its order identifier.
 */
namespace ShoppingApi.Shared.DTO.Order;

public class GetOrderRequestDTO
{
    public string OrderId { get; set; }
}
