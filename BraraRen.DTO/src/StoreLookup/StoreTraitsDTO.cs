/*
 * Per-store feature switches for online ordering, medication, payment, fulfilment and points
 * redemption.
 */
namespace BraraRen.DTO.StoreLookup;

public class StoreTraitsDTO
{
  public bool Ecommerce { get; set; }
  public bool EcommerceMedication { get; set; }
  public bool EcommercePayInStore { get; set; }
  public bool EcommerceViaCollect { get; set; }
  public bool EcommerceViaDeliver { get; set; }
  public bool EcommerceBurnLoyaltyPoints { get; set; }
}
