/*
 * Source strings; each equals the KnownPrescriptionIdentifier constant of the same name.
 */
namespace ShoppingApi.Shared.DTO.Prescriptions;

public static class KnownPrescriptionSource
{
    public const string Asl = "asl";
    public const string Pds = "pds";
    public const string Pharmacy = "pharmacy";
}
