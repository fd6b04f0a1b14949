/*
 * Kind strings for dashboard elements. booking_summary, order_summary, product_suggestion and
 * asl_summary are spelled the same as KnownSectionKind values, so a raw string alone does not say
 * which set it came from.
 */
namespace CustomerApi.Shared.Dashboard;

public static class KnownElementKind
{
    public const string BlankSlate = "blank_slate";
    public const string BookingSummary = "booking_summary";
    public const string MarketingContentImageOnly = "marketing_content_image_only";
    public const string OrderSummary = "order_summary";
    public const string ProductSuggestion = "product_suggestion";
    
    public const string AslSummary = "asl_summary";
    public const string HealthProgramSummary = "health_program_summary";
}
