/*
 * Holds the wire name of the rewards plus marketing consent setting.
 */
namespace CustomerApi.Shared.DTO;

public static class KnownConsentSettingName
{
    public const string ConsentsToRewardsPlusMarketing = "consents_to_rewards_plus_marketing";
}
