/*
 * Identifier strings are matched whole, colons included. Three share their text with
 * KnownPrescriptionSource, so changing one there may mean changing it here too.
 */
namespace ShoppingApi.Shared.DTO.Prescriptions;

public static class KnownPrescriptionIdentifier
{
    public const string Asl       = "asl";
    public const string Dispense  = "dispense";
    public const string Pbs       = "pbs";
    public const string Pds       = "pds";
    public const string Pharmacy  = "pharmacy";
    public const string SctMpp    = "sct:mpp";
    public const string SctTpp    = "sct:tpp";
}
