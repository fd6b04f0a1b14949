/*
 * Empty record with no properties, so any two instances compare equal by value.
 */
namespace CustomerApi.Shared.DTO
{
    public record SyncCustomerOffersResponseDTO
    {
    }
}
