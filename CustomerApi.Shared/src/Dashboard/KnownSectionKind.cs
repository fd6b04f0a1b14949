/*
 * Kind strings for dashboard sections. medication_action_summary, active_instances_summary and
 * active_invitations_summary have no element kind of the same name, and marketing_content differs
 * from the element's marketing_content_image_only.
 */
namespace CustomerApi.Shared.Dashboard;

public static class KnownSectionKind
{
    public const string BookingSummary = "booking_summary";
    public const string MarketingContent = "marketing_content";
    public const string MedicationActionSummary = "medication_action_summary";
    public const string OrderSummary = "order_summary";
    public const string ProductSuggestion = "product_suggestion";
    public const string AslSummary = "asl_summary";
    
    public const string ActiveInstancesSummary = "active_instances_summary";
    public const string ActiveInvitationsSummary = "active_invitations_summary";
}
