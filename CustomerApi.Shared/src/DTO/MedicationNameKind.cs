/*
 * Wire values saying whether a medication name is an MPP or a TPP name.
 */
namespace CustomerApi.Shared.DTO;

public static class MedicationNameKind
{
    public const string MppName = "mpp_name";
    public const string TppName = "tpp_name";
}
