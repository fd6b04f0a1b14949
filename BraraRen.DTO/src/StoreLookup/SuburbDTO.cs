/*
 * Suburb with coordinates and postcode, plus a space-joined display label excluded from
 * serialization.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.StoreLookup;

public class SuburbDTO
{
  public double Lat { get; set; }
  public double Lng { get; set; }
  public string Name { get; set; }
  public string Postcode { get; set; }
  public string State { get; set; }
  
  [JsonIgnore]
  public string Display => Name + " " + State + " " + Postcode;
}
