namespace ShoppingApi.Shared.DTO.Order;

/// <summary>
/// Body of IShoppingApi.SetOrderPaymentMethod; no caller sets a field of it.
/// </summary>
public record SetOrderPaymentMethodRequest
{
}
