/*
 * Lowercase string constants naming who sent a message: pharmacy or customer.
 */
namespace BraraRen.DTO.Messaging;

public class KnownMessageOrigin
{
    public const string Pharmacy = "pharmacy";
    public const string Customer = "customer";
}
