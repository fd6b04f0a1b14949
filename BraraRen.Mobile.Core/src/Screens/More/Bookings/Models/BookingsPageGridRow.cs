namespace BraraRen.Mobile.Core.Screens.More.Bookings.Models
{
    /// <summary>
    /// The rows of the bookings page grid, top to bottom.
    /// </summary>
    public enum BookingsPageGridRow
    {
        Header,
        MainContent,
        Footer
    }
}
