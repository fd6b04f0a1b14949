/*
 * Chooses how each booking row in a list is drawn, based on the booking's Status string. The
 * constructor builds three templates up front. Each produces a padded BookingSummaryCard whose tap
 * is routed to the view model's ModifyBookingCommand, and only the scheduled template leaves touch
 * enabled. OnSelectTemplate picks one of them for each item.
 */
using CustomerApi.Shared.DTO;
using BraraRen.Mobile.Core.Screens.More.Bookings.Views;
using BraraRen.Mobile.Core.Style;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.More.Bookings
{
    public class BookingCellDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _upcomingTemplate;
        private readonly DataTemplate _cancelledTemplate;
        private readonly DataTemplate _completedTemplate;

        public BookingCellDataTemplateSelector(MyBookingsViewModel vm)
        {
            // A DataTemplate is a factory, so this lambda runs each time the list needs a new
            // cell, and every row gets its own card instance.
            _upcomingTemplate = new DataTemplate(() => { return GetDataTemplate(vm); });
            _cancelledTemplate = new DataTemplate(() => { return GetDataTemplate(vm, true); });
            _completedTemplate = new DataTemplate(() => { return GetDataTemplate(vm, true); });
        }

        /// <summary>
        /// The card receives the negation of disableTouch, so the default of false passes true.
        /// </summary>
        private ContentView GetDataTemplate(MyBookingsViewModel vm, bool disableTouch = false)
        {
            return new ContentView
            {
                Padding = new Thickness(20, 10),
                Content = new BookingSummaryCard(!disableTouch)
                {
                    OverrideTappedCommand = vm.ModifyBookingCommand
                }
            };
        }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The direct cast throws if the list holds anything other than CustomerBookingDTO
            // items. The case labels compare case-sensitively, so "Scheduled" would fall through
            // to default.
            CustomerBookingDTO customerBookingDTO = (CustomerBookingDTO)item;
            
            switch (customerBookingDTO.Status)
            {
                case "scheduled":
                    return _upcomingTemplate;
                case "cancelled":
                    return _cancelledTemplate;
                case "completed":
                    return _completedTemplate;
                // Any other status, including null, uses the completed template, which has touch
                // disabled.
                default:
                    return _completedTemplate;
            }
        }
    }
}
