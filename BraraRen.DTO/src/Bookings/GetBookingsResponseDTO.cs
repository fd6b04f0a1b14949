/*
 * Bookings response whose list starts empty rather than null, so readers can iterate it without a
 * null check.
 */
using System.Collections.Generic;
using BraraRen.DTO.Base;
using CustomerApi.Shared.DTO;
using NodaTime;

namespace BraraRen.DTO.Bookings
{
    public record GetBookingsResponseDTO
    {
        public List<CustomerBookingDTO> Bookings { get; set; } = new List<CustomerBookingDTO>();
    }
}
