/*
 * Names the customer whose NDSS number a request removes.
 */
namespace CustomerApi.Shared.DTO;

public record RemoveCustomerNdssNumberRequestDTO
{
    public string CustomerId { get; set; }
}
