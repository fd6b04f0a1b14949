/*
 * Medication summary card whose action-text helper returns "Order Now" whatever action kind it is
 * given.
 */
using BraraRen.DTO.Dashboard;
using FFImageLoading.Forms;
using Sharpnado.MaterialFrame;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class DashboardMedicationActionSummaryCard : DashboardSummaryCard
    {
        string TextForActionKind(string actionKind)
        {
            return "Order Now";
        }
    }
}
