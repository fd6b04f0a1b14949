/*
 * Checks the today's-hours text built from a store's availability string. In that string each day
 * is a two-letter code followed by opening and closing times as HHMM, or by X placeholders for a
 * closed day.
 */
using System;
using System.Linq;
using BraraRen.DTO.StoreLookup;
using BraraRen.Mobile.Core.Screens.StoreLookup.Extensions;

namespace BraraRen.Tests.Screens.StoreLookup;

/// <summary>Today's hours in the order store header (the shop tab, myOrder, store messages).</summary>
public class TradingHoursTests
{
    private static readonly string[] Days = { "MO", "TU", "WE", "TH", "FR", "SA", "SU" };

    /// <summary>
    /// Shifts DayOfWeek so Monday is index 0: Monday gives (1 + 6) % 7 = 0, "MO", and Sunday gives
    /// (0 + 6) % 7 = 6, "SU".
    /// </summary>
    private static string Today => Days[((int)DateTime.Today.DayOfWeek + 6) % 7];

    [Theory]
    [InlineData(null, "No information available")]
    [InlineData("Mon-Fri 8am-8pm", "Unexpected or malformed trading hours received")]
    [InlineData("XX08002000", "CLOSED TODAY")]
    [InlineData("TODAYXXXXXXXX", "CLOSED TODAY")]
    [InlineData("TODAY08302000", "8:30am - 8:00pm")]
    public void Today_shows_its_hours_closed_or_why_there_are_none(string availability, string shown)
    {
        // "TODAY" is swapped for the current day's code. A day code that is not today's, such as
        // "XX", leaves today closed.
        var store = new StoreStubDTO { Availability = availability?.Replace("TODAY", Today) };

        Assert.StartsWith(shown, store.GetTodayTradingHoursDisplay());
    }

    [Fact]
    public void Special_hours_replace_the_same_weekday()
    {
        var store = new StoreStubDTO
        {
            Availability = string.Concat(Days.Select(d => d + "09001700")),
            SpecialHoursAvailability = Today + "XXXXXXXX",
        };

        // Every day has 0900 to 1700, but today's special entry is all X, so closed wins.
        Assert.Equal("CLOSED TODAY", store.GetTodayTradingHoursDisplay());
    }
}
