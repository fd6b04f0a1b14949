/*
 * Carries a message text and the store it is sent for.
 */
namespace CustomerApi.Shared.DTO;

public class SendCustomerMessageRequestDTO
{
    public string Message { get; set; }

    public string StoreId { get; set; }
}
