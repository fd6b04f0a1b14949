/*
 * Holds the payment part of a new order: card fields, a token and a Persistent flag, all strings
 * except the flag.
 */
namespace ShoppingApi.Shared.DTO.Order;

public class CreateOrderPaymentDTO
{
    public string CardExpiry { get; set; }

    public string CardNumber { get; set; }

    public string Cvv { get; set; }

    public string NameOnCard { get; set; }

    public bool Persistent { get; set; }

    public string Token { get; set; }
}
