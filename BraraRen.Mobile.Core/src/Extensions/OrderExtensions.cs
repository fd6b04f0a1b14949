/*
 * Detects a fast-delivery order rejection by a case-sensitive substring match on the error text; a
 * null error gives false.
 */
namespace BraraRen.Mobile.Core.Extensions;

public static class OrderExtensions
{
    public const string FastDeliveryNoLongerAvailableErrorFragment = "Fast Delivery is no longer available";

    public static bool IsFastDeliveryOrderRejection(this string? error) =>
        error?.Contains(FastDeliveryNoLongerAvailableErrorFragment) ?? false;
}
