/*
 * Names a BraraRenId and a shared store for removing a customer from that store.
 */
namespace CustomerApi.Shared.DTO;

public class RemoveCustomerFromStoreRequestDTO
{
    public string BraraRenId { get; set; }

    public string SharedStoreId { get; set; }
}
