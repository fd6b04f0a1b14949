/*
 * Request naming one store to look up; the id may be null.
 */
namespace BraraRen.DTO.StoreLookup;

public record GetStoreRequestDTO
{
  public string? StoreId { get; set; }
}
