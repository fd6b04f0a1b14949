/*
 * Carries the id of the store a customer has selected.
 */
namespace CustomerApi.Shared.DTO;

public class StoreCustomerRequestDTO
{
    public string SelectedStoreId { get; set; }
}
