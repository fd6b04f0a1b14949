/*
 * Search query for stores within a radius of a coordinate, plus flags.
 */
namespace BraraRen.DTO.StoreLookup;

public class GetStoresRequestDTO
{
  public double Lat { get; set; }
  public double Lng { get; set; }
  public double RangeInKilometres { get; set; }
  public string Flags { get; set; }
}
