/*
 * Adds contact details and a consignment kind to the inherited OrderAddressDTO fields, for a party
 * named on a new order.
 */
using ShoppingApi.Shared.Enum;

namespace ShoppingApi.Shared.DTO.Order;

public class CreateOrderConsignmentDTO : OrderAddressDTO
{
    public string Email { get; set; }

    public OrderConsignmentKind Kind { get; set; }

    public string GivenName { get; set; }

    public string Phone { get; set; }

    public string Surname { get; set; }
}
