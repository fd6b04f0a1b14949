/*
 * Customer attribute key strings. Five use an attr. prefix and the detailed notifications key uses
 * flag., so lookups must use the exact constant.
 */
namespace CustomerApi.Shared.Enums;

public static class CustomerAttributeKeys
{
    public const string NewToLoyalty = "attr.new-to-loyalty";
    public const string HasMultipleLoyalty = "attr.has-multiple-loyalty";
    public const string NewToMedication = "attr.new-to-medication";
    public const string MedicationSettings = "attr.medication-settings";
    public const string ShowDetailedNotifications = "flag.show-detailed-notifications";
    public const string ConsentSettings = "attr.consent-settings";
}
