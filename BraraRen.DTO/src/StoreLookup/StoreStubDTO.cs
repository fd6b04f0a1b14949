/*
 * Store summary returned by lookups, carrying address, hours, status, traits and gateway settings.
 * It also exposes display and capability helpers that are computed from the stored fields. The
 * JsonIgnore attribute keeps those helpers out of serialized output, so only stored fields travel
 * over the wire.
 */
using BraraRen.DTO.Markers;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.StoreLookup;

public class StoreStubDTO : IStoreStub
{
  public string StoreId { get; set; }
  public string StoreSlug { get; set; }
  public string StoreName { get; set; }
  public int? Distance { get; set; }
  public int DeliveryZone { get; set; }
  public string Availability { get; set; }
  public string SpecialHoursAvailability { get; set; }
  public bool ClosedOnPublicHolidays { get; set; }
  public double Lat { get; set; }
  public double Lng { get; set; }
  public string AddressLine1 { get; set; }
  public string AddressLine2 { get; set; }
  public string State { get; set; }
  public string Suburb { get; set; }
  public string Postcode { get; set; }
  public string Email { get; set; }
  public string Phone { get; set; }
  public string Status { get; set; }
  public string StatusDescription { get; set; }
  public StoreTraitsDTO Traits { get; set; }
  public StorePaymentGatewayDTO PaymentGateway { get; set; }
  
  [JsonIgnore]
  public string Display => this.StoreName?.Replace(RedundantName, "") ?? "";

  [JsonIgnore]
  public string DistanceDisplay => $"< {Distance} km";
  
  [JsonIgnore]
  public bool OnlineShoppingAvailable => Traits.Ecommerce;

  [JsonIgnore]
  public bool ClickCollectAndDeliveryAvailable => Traits.Ecommerce && Traits.EcommerceViaDeliver && Traits.EcommerceViaCollect;

  [JsonIgnore]
  public bool DeliveryUnavailable => Traits.Ecommerce && !Traits.EcommerceViaDeliver && Traits.EcommerceViaCollect;
  
  /// <summary>
  /// The substring in the StoreName we want to remove in our display.
  /// </summary>
  private const string RedundantName = "MelveNor Zalretor ";
}
