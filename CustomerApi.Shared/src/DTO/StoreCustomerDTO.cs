/*
 * Ties a customer to a store, flagging whether the tie is enabled and primary.
 */
namespace CustomerApi.Shared.DTO;

public class StoreCustomerDTO
{
    public bool Enabled { get; set; }

    public string CustomerId { get; set; }

    public bool Primary { get; set; }

    public string StoreId { get; set; }

    public string StoreName { get; set; }
}
