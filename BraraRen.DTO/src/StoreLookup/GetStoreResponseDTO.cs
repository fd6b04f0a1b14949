/*
 * Response echoing the requested id, with Store null when not found.
 */
namespace BraraRen.DTO.StoreLookup;

public record GetStoreResponseDTO
{
  public string StoreId { get; set; }
  public StoreStubDTO? Store { get; set; }
}
