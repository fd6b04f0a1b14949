/*
 * String constants for active script list DTOs: the list's steps from none through code requested
 * and provided to activated, active or inactive consent and electronic prescription states, and
 * two customer id kinds.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList;

public static class KnownActiveScriptListStatus
{
    public const string None = "none";
    public const string CodeRequested = "code_requested";
    public const string CodeProvided = "code_provided";
    public const string Activated = "activated";
}

public static class KnownConsentStatus
{
    public const string Active = "active";
    public const string Inactive = "inactive";
}

public static class KnownElectronicPrescriptionStatus
{
    /// <summary>
    /// This name has a leading underscore, and its value matches KnownConsentStatus.Inactive.
    /// </summary>
    public const string _Inactive = "inactive";
    public const string Active = "active";
}

public static class KnownForCustomerIdKind
{
    public const string BraraRen = "brararen";
    public const string Cross = "cross";
}
