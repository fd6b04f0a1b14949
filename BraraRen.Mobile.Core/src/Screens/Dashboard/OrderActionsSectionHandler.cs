/*
 * Sets up the current-orders section on the shared list handler, with
 * DashboardOrderActionSummaryCard cards and its own title. It keeps the base cap of three cards,
 * the View All toggle and the blank-slate empty view.
 */
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Style;
using CustomerApi.Shared.Dashboard;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class OrderActionsSectionHandler : ListOfActionsSectionHandler<DashboardOrderActionSummaryCard>
    {
        public override string SectionHeaderTitle
        {
            get
            {
                return "My current orders";
            }
        }

        public OrderActionsSectionHandler(DashboardStackContext context) : base(context)
        {
        }
    }
}
