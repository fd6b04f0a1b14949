/*
 * String constants for availability values; because they are const, they are compiled into
 * callers.
 */
namespace ShoppingApi.Shared.DTO.Prescriptions;

public static class KnownPrescriptionAvailability
{
    public const string Available = "available";
    public const string Unavailable = "unavailable";
}
