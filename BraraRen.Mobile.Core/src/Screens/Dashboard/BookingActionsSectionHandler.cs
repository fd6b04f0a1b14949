/*
 * Sets up the dashboard section of upcoming bookings shown as BookingSummaryCard views: the base
 * handler gets the header title and a MaxToShowAtOnce of 2, and View All navigates to
 * MyBookingsPage.
 */
using BraraRen.Mobile.Core.Screens.More.Bookings.Views;
using Prism.Navigation;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class BookingActionsSectionHandler : ListOfActionsSectionHandler<BookingSummaryCard>
    {
        private readonly INavigationService _navigationService;
        public override string SectionHeaderTitle => "My upcoming bookings";
        public override int MaxToShowAtOnce => 2;

        public BookingActionsSectionHandler(INavigationService navigationService, DashboardStackContext context) : base(context)
        {
            _navigationService = navigationService;
        }
        protected override void OnViewAll()
        {
            _navigationService.NavigateAsync("MyBookingsPage");
        }
    }
}
