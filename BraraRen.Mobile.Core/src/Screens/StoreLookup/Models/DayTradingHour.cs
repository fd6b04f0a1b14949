/*
 * One weekday's opening and closing times, either possibly absent, plus a special-day flag.
 */
using NodaTime;
using NodaTime.Serialization.SystemTextJson;

namespace BraraRen.Mobile.Core.Screens.StoreLookup.Models
{
    public record DayTradingHour(
        IsoDayOfWeek DayOfWeek,
        LocalTime? Open,
        LocalTime? Close,
        bool IsSpecial = false);
}
