/*
 * Links a booking id to its store, both by numeric id and as nested details.
 */
namespace CustomerApi.Shared.DTO;

public class StoreBookingDTO
{
    public long BookingId { get; set; }

    public long StoreId { get; set; }

    public StoreDTO Store { get; set; }
}
