/*
 * Action kinds a dashboard element can carry; launch_url and navigate have the same spelling as
 * KnownOfferAction values.
 */
namespace CustomerApi.Shared.Dashboard;

public static class KnownElementActionKind
{
    public const string LaunchUrl = "launch_url";
    public const string Navigate = "navigate";
    public const string ShowDialog = "show_dialog";
    public const string Undefined = "undefined";
}
