/*
 * Sets up the health-programs dashboard section on the shared list handler. It shows
 * HealthProgramSummaryItemCard cards under a fixed title, and at most two are visible before the
 * View All link appears.
 */
using BraraRen.Mobile.Core.Extensions;
using CustomerApi.Shared.Dashboard;
using Prism.Navigation;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Screens.HealthProgram.Home.Views;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class HealthProgramsSectionHandler : ListOfActionsSectionHandler<HealthProgramSummaryItemCard>
    {
        public override string SectionHeaderTitle
        {
            get
            {
                return "My health programs";
            }
        }

        public override int MaxToShowAtOnce { get { return 2; } }

        private readonly INavigationService _navigationService;
        public HealthProgramsSectionHandler(INavigationService navigationService, DashboardStackContext context) : base(context)
        {
            _navigationService = navigationService;
        }
        
        protected override void OnViewAll()
        {
            // Replaces the base toggle, so ViewAll stays false and cards past the second stay
            // hidden. The tap only opens the programs page.
            _navigationService.NavigateAsync("HealthProgramsHomePage");
        }
    }
}
