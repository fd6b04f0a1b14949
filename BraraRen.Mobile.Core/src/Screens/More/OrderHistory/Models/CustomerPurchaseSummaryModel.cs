/*
 * Maps an order summary's raw purchase-status string to a display label and a theme colour, so the
 * order history cell can show a status badge without knowing the status codes itself.
 */
using BraraRen.DTO.Order;
using BraraRen.Mobile.Core.Style;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.More.OrderHistory.Models
{
    public record CustomerPurchaseSummaryModel : CustomerPurchaseSummaryDTO
    {
        /// <summary>
        /// Builds the model from an existing DTO by passing it to the base record's constructor, so
        /// any summary DTO can be used as the cell's view model.
        /// </summary>
        public CustomerPurchaseSummaryModel(CustomerPurchaseSummaryDTO other) : base(other) {}

        /// <summary>
        /// Matching is exact and case-sensitive. Several codes share a label: processed and
        /// ready_to_release both give Processed. Any unlisted status, including null, falls through
        /// to the raw string in the primary colour.
        /// </summary>
        public (string descriptionForStatus, Color statusColour) DescriptionForStatus() => PurchaseStatus switch
        {
            "new"                           => ("Order Received", Styles.Instance.AppColours.SELREFENSun),
            "in_progress"                   => ("Preparing Order", Styles.Instance.AppColours.SELREFENSun),
            "deferred"                      => ("On Order", Styles.Instance.AppColours.SELREFENSun),
            "processed"                     => ("Processed", Styles.Instance.AppColours.SELREFENSun),
            "ready_to_release"              => ("Processed", Styles.Instance.AppColours.SELREFENSun),
            "ready_to_collect"              => ("Ready to Collect", Styles.Instance.AppColours.Primary),
            "ready_to_request_delivery"     => ("Preparing Order", Styles.Instance.AppColours.SELREFENSun),
            "ready_to_deliver"              => ("Ready to Deliver", Styles.Instance.AppColours.Primary),
            "pending_delivery" => ("Pending Delivery", Styles.Instance.AppColours.SELREFENSun),
            "in_transit"                    => ("In Transit", Styles.Instance.AppColours.Primary),
            "completed"                     => ("Order Completed", Styles.Instance.AppColours.Accent),
            "refunded"                      => ("Order Refunded", Styles.Instance.AppColours.GreyBlue),
            "cancelled"                     => ("Order Cancelled", Styles.Instance.AppColours.GreyBlue),
            "payment_failed"                => ("Payment Failed", Styles.Instance.AppColours.SELREFENRed),
            _                               => (PurchaseStatus, Styles.Instance.AppColours.Primary)
        };
    }
}
