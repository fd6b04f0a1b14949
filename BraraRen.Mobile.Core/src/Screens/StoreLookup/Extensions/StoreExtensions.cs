/*
 * Parses a store's availability strings into per-day trading hours, lays special hours over normal
 * hours, and formats today's entry for display. Each result is either a list of DayTradingHour or
 * an error message string. GetTradingHoursFromString does all parsing, GetSpecialTradingHours
 * flags its entries as special, and MergeTradingHours swaps each normal day for a matching special
 * day. Errors in normal hours are passed on, while errors in special hours fall back to normal
 * hours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraRen.Mobile.Core.Screens.StoreLookup.Models;
using BraraRen.DTO.StoreLookup;
using NodaTime;
using OneOf;

namespace BraraRen.Mobile.Core.Screens.StoreLookup.Extensions
{
    public static class StoreExtensions
    {
        public static OneOf<List<DayTradingHour>, string> GetTradingHours(this StoreStubDTO store)
        {
            return GetTradingHoursFromString(store.Availability);
        }

        public static OneOf<List<DayTradingHour>, string> GetMergedTradingHours(this StoreStubDTO store)
        {
            var normalTradingHours = store.GetTradingHours();
            var specialTradingHours = store.GetSpecialTradingHours();

            return MergeTradingHours(normalTradingHours, specialTradingHours);
        }

        public static OneOf<List<DayTradingHour>, string> GetSpecialTradingHours(this StoreStubDTO store)
        {
            var specialHours = GetTradingHoursFromString(store.SpecialHoursAvailability);
            if (specialHours.IsT1)
                return specialHours.AsT1;

            return specialHours.AsT0
                .Select(special => special with { IsSpecial = true })
                .ToList();
        }

        public static OneOf<List<DayTradingHour>, string> GetTradingHoursFromString(string? availability)
        {
            IEnumerable<string> Split(string str, int chunkSize) =>
                Enumerable.Range(0, str.Length / chunkSize)
                    .Select(o => str.Substring(o * chunkSize, chunkSize));

            LocalTime TimeFromString(string str) =>
                LocalTime.FromHourMinuteSecondNanosecond(
                    int.Parse(str[..2]),
                    int.Parse(str[2..4]),
                    0,
                    0);

            if (string.IsNullOrWhiteSpace(availability)) return "No information available";
            // Each day is a 10-character record: a two-letter day code, a four-digit open time and
            // a four-digit close time, e.g. "MO09001730" is Monday 09:00 to 17:30.
            if (availability!.Length % 10 != 0) return "Unexpected or malformed trading hours received";

            try
            {
                var days = Split(availability, 10);
                var tradingHours = new List<DayTradingHour>();

                // Keys are the first two upper-case letters of each IsoDayOfWeek name, e.g. "MO"
                // or "TU".
                var daysLookup = Enum.GetValues(typeof(IsoDayOfWeek)).OfType<IsoDayOfWeek>()
                    .ToDictionary(x => x.ToString().ToUpper()[..2]);
                foreach (var availabilityItem in days)
                {
                    var day = availabilityItem[..2];
                    var open = availabilityItem[2..6];
                    var close = availabilityItem[6..10];

                    // Records with an unknown day code are skipped without error.
                    if (daysLookup.TryGetValue(day, out var isoDay))
                    {
                        // "XXXX" in either time marks the day as closed, stored with null times.
                        if (open == "XXXX" || close == "XXXX")
                            tradingHours.Add(new DayTradingHour(isoDay, null, null, false));
                        else
                            tradingHours.Add(new DayTradingHour(isoDay, TimeFromString(open), TimeFromString(close), false));
                    }
                }

                var today = LocalDate.FromDateTime(DateTime.Now).DayOfWeek;
                // Puts today first: if today is Wednesday (3), Friday gets (5+7-3)%7 = 2 and
                // Monday gets 5.
                tradingHours = tradingHours.OrderBy(x => ((int) x.DayOfWeek + 7 - (int) today) % 7).ToList();

                return tradingHours;
            }
            catch (Exception)
            {
                // Non-digit time text makes int.Parse throw, and an out-of-range hour or minute
                // makes LocalTime throw; both end up here.
                return "Unexpected or malformed trading hours received";
            }
        }

        public static OneOf<List<DayTradingHour>, string> MergeTradingHours(OneOf<List<DayTradingHour>, string> normalTradingHours, OneOf<List<DayTradingHour>, string> specialTradingHours)
        {
            if (normalTradingHours.IsT1)
                return normalTradingHours.AsT1;
            // Missing or malformed special hours leave the normal hours unchanged.
            if (specialTradingHours.IsT1)
                return normalTradingHours.AsT0;

            // Keeps the normal list's days and order, and the first special entry for a day wins.
            // Special days with no normal entry are dropped.
            return normalTradingHours.AsT0
                 .Select(normal => specialTradingHours.AsT0.FirstOrDefault(special => special.DayOfWeek == normal.DayOfWeek) ?? normal)
                 .ToList();
        }

        public static string? GetTodayTradingHoursDisplay(this StoreStubDTO store)
        {
            var store_th = store.GetMergedTradingHours();
            if (store_th.IsT1)
                return store_th.AsT1;
            var today = store_th.AsT0.FirstOrDefault(x => x.DayOfWeek == LocalDate.FromDateTime(DateTime.Today).DayOfWeek);

            // Covers both a day with no entry and a closed day.
            if (today?.Open == null)
            {
                return "CLOSED TODAY";
            }

            // The day name is appended after lowercasing, so it keeps its capitals, e.g. "9:00am -
            // 5:30pm  Monday" in an English culture.
            return $"{today.Open:h:mmtt} - {today.Close:h:mmtt}".ToLowerInvariant() + $"  {today.DayOfWeek}";
        }
    }
}
