/*
 * Prescription kind strings: electronic or paper.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

public static class KnownPrescriptionKind
{
    public const string Electronic = "electronic";
    public const string Paper = "paper";
}
