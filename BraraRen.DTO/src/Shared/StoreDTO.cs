/*
 * Plain data class holding a store's identity, contact details and enabled flag.
 */
namespace BraraRen.DTO.Shared;

public class StoreDTO
{
  public string StoreId { get; set; }

  public bool Enabled { get; set; }
  public string Email { get; set; }
  public string Name { get; set; }
  public string Phone { get; set; }
}
