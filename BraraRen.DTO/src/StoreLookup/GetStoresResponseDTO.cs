/*
 * Store search response pairing the original query with its matched stores.
 */
namespace BraraRen.DTO.StoreLookup;

public class GetStoresResponseDTO
{
  public GetStoresRequestDTO Query { get; set; }
  public List<StoreStubDTO> Results { get; set; }
}
