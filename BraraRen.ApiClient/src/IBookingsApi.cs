/*
 * Refit contract that fetches bookings by POST and also inherits the members of IAuthenticatedApi.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.Bookings;
using Refit;
using System.Threading;
using System.Threading.Tasks;

public interface IBookingsApi : IAuthenticatedApi
{
    [Post("/get-bookings")]
    Task<GetBookingsResponseDTO> GetBookings(GetBookingsRequestDTO request, CancellationToken canceller = default);
}
