/*
 * Empty request body for fetching a customer's notifications; it carries no parameters.
 */
namespace CustomerApi.Shared.DTO
{
    public record GetCustomerNotificationsRequestDTO
    {
    }
}
