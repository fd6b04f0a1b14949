/*
 * Sets up the dashboard section for My Script List action cards built from AslSummaryCard views:
 * it gives the base handler the header title and a MaxToShowAtOnce of 2, and its View All override
 * navigates to ActiveScriptListHomePage.
 */
using Prism.Navigation;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class AslActivationActionsSectionHandler : ListOfActionsSectionHandler<AslSummaryCard>
    {
        private readonly INavigationService _navigationService;
        public override string SectionHeaderTitle => "My Script List";
        public override int MaxToShowAtOnce => 2;

        public AslActivationActionsSectionHandler(INavigationService navigationService, DashboardStackContext context) : base(context)
        {
            _navigationService = navigationService;
        }

        protected override void OnViewAll()
        {
            _navigationService.NavigateAsync("ActiveScriptListHomePage");
        }
    }
}
