/*
 * Wire strings saying whether a prescription is available or unavailable.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

public static class KnownPrescriptionAvailability
{
    public const string Available = "available";
    public const string Unavailable = "unavailable";
}
