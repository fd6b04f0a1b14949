/*
 * Holds the two prescription kind strings, both lowercase.
 */
namespace ShoppingApi.Shared.DTO.Prescriptions;

public static class KnownPrescriptionKind
{
    public const string Electronic = "electronic";
    public const string Paper      = "paper";
}
