namespace BraraRen.Mobile.Core.Services.Bookings;

using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Bookings;

/// <summary>
/// Describes a mobile-side service which handles booking operations.
/// </summary>
public interface IBookingService
{
    /// <summary>
    /// Fetches bookings from the server.
    /// </summary>
    /// <param name="canceller">A token used to cancel the request.</param>
    /// <returns>The response.</returns>
    Task<GetBookingsResponseDTO> FetchBookings(CancellationToken canceller);

    /// <summary>
    /// Retrieves cached booking info.
    /// </summary>
    /// <returns>The response.</returns>
    Task<GetBookingsResponseDTO> GetCachedBookings();
}
