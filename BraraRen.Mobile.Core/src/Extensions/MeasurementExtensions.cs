/*
 * Maps measurement kinds to unit strings and derives a Trend from the earliest and latest
 * measurement of a kind. Only a pair of double-valued weight or waist readings produces a trend,
 * and a rise counts as negative sentiment while a fall counts as positive. Trend holds the
 * direction, sentiment, rounded change, start date and display text, and can be deconstructed.
 */
namespace BraraRen.Mobile.Core.Extensions;

public static class MeasurementExtensions
{
    public static string UnitForMeasurement(this MeasurementDTO measurement)
        => UnitForMeasurementKind(measurement.MeasurementKind);
        
    /// <summary>
    /// The match is exact and case-sensitive, so any other kind, such as "Weight", gets an empty
    /// unit.
    /// </summary>
    public static string UnitForMeasurementKind(this string kind) => kind switch
    {
        "weight" => "kg",
        "waist" => "cm",
        _ => ""
    };
        
    public static Trend? GetTrend(this EarliestAndLatestMeasurementDTO measurements)
    {
        if (measurements.Earliest is null || measurements.Latest is null)
        {
            return null;
        }
        
        // Only double-valued measurements are compared; any other payload type yields null.
        if (measurements.Earliest is not MeasurementDTO<double> earliest ||
            measurements.Latest is not MeasurementDTO<double> latest)
        {
            return null;
        }
            
        // Only the earliest reading's kind is checked; the latest reading's kind is not compared.
        if (earliest.MeasurementKind is not ("weight" or "waist"))
        {
            return null;
        }

        var diff = latest.Value - earliest.Value;
            
        // A difference of exactly zero, or NaN, falls through to None.
        var direction = diff switch
        {
            > 0 => TrendDirection.Up,
            < 0 => TrendDirection.Down,
            _ => TrendDirection.None
        };

        var sentiment = direction switch
        {
            TrendDirection.Up => TrendSentiment.Negative,
            TrendDirection.Down => TrendSentiment.Positive,
            TrendDirection.None => TrendSentiment.None,
            _ => TrendSentiment.Unknown
        };

        // Example: earliest 82.46 and latest 80.0 give a diff of -2.46, so the direction is Down,
        // the sentiment Positive, ValueChange -2.5 and ValueDisplay "2.5 kg".
        var valueChange = Math.Round(latest.Value - earliest.Value, 1);
        var displayText = $"{Math.Abs(Math.Round(diff, 1))} {earliest.UnitForMeasurement()}";
            
        return new Trend
        {
            Direction = direction,
            Sentiment = sentiment,
            Since = earliest.ForDate,
            ValueChange = valueChange,
            ValueDisplay = displayText
        };
    }
}

public record Trend
{
    public TrendDirection Direction { get; init; }
    public TrendSentiment Sentiment { get; init; }
    public double ValueChange { get; init; }
    public LocalDate Since { get; init; }
    public string ValueDisplay { get; init; }

    public void Deconstruct(out TrendDirection direction, out TrendSentiment sentiment, out double valueChange, out LocalDate since, out string valueDisplay)
    {
        direction = Direction;
        sentiment = Sentiment;
        valueChange = ValueChange;
        since = Since;
        valueDisplay = ValueDisplay;
    }
}
