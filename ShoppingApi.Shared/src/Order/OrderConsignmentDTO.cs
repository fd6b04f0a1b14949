/*
 * Describes a consignment within an existing OrderDTO: the inherited address fields, contact
 * details, kind, and an OrderConsignmentId that the create DTO lacks.
 */
using ShoppingApi.Shared.Enum;

namespace ShoppingApi.Shared.DTO.Order;

public class OrderConsignmentDTO : OrderAddressDTO
{
    public string Email { get; set; }

    public string GivenName { get; set; }

    public OrderConsignmentKind Kind { get; set; }

    public string OrderConsignmentId { get; set; }

    public string Phone { get; set; }

    public string Surname { get; set; }
}
