/*
 * Tracks medication supply as a quantity counted on a given date. QuantityRemainingNow assumes one
 * unit per day: 30 counted 10 days ago gives 20. It returns 0 once the supply has run out or when
 * the date is unset.
 */
using System;
using NodaTime;

namespace BraraRen.Mobile.Core.Screens.Scripts.Models;

public record SupplyTrackingInfo
{
    public int? QuantityPerSupply { get; init; }
    public int QuantityRemaining { get; init; }
    public LocalDate QuantityRemainingOn { get; init; }

    public int QuantityRemainingNow()
    {
        if (QuantityRemainingOn == LocalDate.MinIsoValue)
        {
            return 0;
        }

        var today = LocalDate.FromDateTime(DateTime.Today);
        var remainingOn = QuantityRemainingOn.PlusDays(QuantityRemaining);

        return Math.Max(0, remainingOn < today ? 0 : Math.Abs(Period.DaysBetween(remainingOn, today)));
    }
}
