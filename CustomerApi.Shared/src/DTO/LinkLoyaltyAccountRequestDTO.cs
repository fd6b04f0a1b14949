/*
 * Request data for linking a loyalty account; unlike the other properties, LastName can be set
 * only during object initialization.
 */
namespace CustomerApi.Shared.DTO
{
    public class LinkLoyaltyAccountRequestDTO
    {
        public string AliasCardNumber { get; set; }
        public string Email { get; set; }
        public string LastName { get; init; }
        public string MobilePhone { get; set; }
    }
}
