/*
 * Request for suburbs matching a name or postcode text; may be null.
 */
namespace BraraRen.DTO.StoreLookup;

public class GetSuburbsRequestDTO
{
  public string? SuburbOrPostcode { get; set; }
}
