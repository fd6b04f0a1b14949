namespace BraraRen.Mobile.Core.Screens.More.Bookings.Models
{
    /// <summary>
    /// The tabs of the bookings screen. Main holds the upcoming ("scheduled") bookings; the page
    /// calls the same tab Active.
    /// </summary>
    public enum BookingsScreenMode
    {
        Main,
        Active = Main,
        History
    }
}
