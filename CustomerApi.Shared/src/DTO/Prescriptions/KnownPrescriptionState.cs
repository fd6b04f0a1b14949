/*
 * Prescription state strings as sent on the wire; unknown is a separate value alongside the five
 * named states.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

public static class KnownPrescriptionState
{
    public const string Active = "active";
    public const string Ceased = "ceased";
    public const string Expired = "expired";
    public const string Deferred = "deferred";
    public const string Supplied = "supplied";
    public const string Unknown = "unknown";
}
