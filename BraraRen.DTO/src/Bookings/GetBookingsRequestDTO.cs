/*
 * Empty request record for fetching bookings; it has no fields.
 */
using BraraRen.DTO.Base;
using NodaTime;

namespace BraraRen.DTO.Bookings
{
    public record GetBookingsRequestDTO
    {
    }
}
