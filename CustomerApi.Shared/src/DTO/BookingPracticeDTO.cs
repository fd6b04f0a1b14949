/*
 * Practice id with its time zone text; both may be null.
 */
#nullable enable
namespace CustomerApi.Shared.DTO;

public class BookingPracticeDTO
{
    public string? Id { get; set; }

    public string? Timezone { get; set; }
}
