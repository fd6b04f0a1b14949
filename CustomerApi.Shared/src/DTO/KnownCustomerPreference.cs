/*
 * Customer preference kinds, with communications the only one, and the unset, normal or invert
 * styles a preference value can take.
 */
namespace CustomerApi.Shared.DTO;

public static class KnownCustomerPreferenceKind
{
    public const string Communications = "communications";
}

public static class KnownCustomerPreferenceValueStyle
{
    public const string Unset = "unset";
    public const string Normal = "normal";
    public const string Invert = "invert";
}
