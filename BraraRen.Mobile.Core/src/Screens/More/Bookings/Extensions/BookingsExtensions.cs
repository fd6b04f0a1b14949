/*
 * Turns a booking's status and appointment time into permissions. Both checks return false unless
 * the status is exactly "scheduled". A null time also gives false, because lifted comparisons with
 * null are false.
 */
using System;

namespace BraraRen.Mobile.Core.Screens.More.Bookings.Extensions
{
    public static class BookingsExtensions
    {
        public static bool MustContactPharmacyToChangeBooking(string status,  DateTimeOffset? bookingDate)
        {
            if (status == "scheduled")
            {
                if (bookingDate?.ToLocalTime().Date == DateTimeOffset.Now.ToLocalTime().Date)
                {
                    // For example, an appointment at 15:00 today gives true when checked at 10:00
                    // and false when checked at 16:00.
                    return bookingDate?.ToLocalTime() > DateTimeOffset.Now;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// This is also true for a booking later today, so callers pair it with the check above to
        /// tell same-day bookings apart.
        /// </summary>
        public static bool CanManageBooking(string status,  DateTimeOffset? bookingDate)
        {
            if (status == "scheduled")
            {
                return bookingDate?.ToLocalTime() >= DateTimeOffset.Now;
            }
            return false;
        }
    }
}
