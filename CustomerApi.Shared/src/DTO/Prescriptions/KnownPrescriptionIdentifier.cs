/*
 * Identifier kind strings for prescriptions. Two carry an sct: prefix, and asl, pds and pharmacy
 * are spelled the same as KnownPrescriptionSource values.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

public static class KnownPrescriptionIdentifier
{
    public const string Asl = "asl";
    public const string Dispense = "dispense";
    public const string Pbs = "pbs";
    public const string Pds = "pds";
    public const string Pharmacy = "pharmacy";
    public const string SctMpp = "sct:mpp";
    public const string SctTpp = "sct:tpp";
}
