/*
 * Wire strings for where a prescription comes from: asl, pds or pharmacy.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

public static class KnownPrescriptionSource
{
    public const string Asl = "asl";
    public const string Pds = "pds";
    public const string Pharmacy = "pharmacy";
}
