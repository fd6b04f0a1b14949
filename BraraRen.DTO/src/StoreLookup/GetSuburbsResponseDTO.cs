/*
 * Suburb search response pairing the query text with matching suburbs.
 */
namespace BraraRen.DTO.StoreLookup;

public class GetSuburbsResponseDTO
{
  public string Query { get; set; }
  public List<SuburbDTO> Results { get; set; }
}
