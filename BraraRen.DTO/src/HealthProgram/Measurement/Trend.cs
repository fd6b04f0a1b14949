namespace BraraRen.DTO.HealthProgram.Measurement;

/// <summary>
/// Which way a measurement moved between its earliest and latest reading.
/// </summary>
public enum TrendDirection
{
    None,
    Up,
    Down
}

/// <summary>
/// Whether a measurement's move is good for the customer; Unknown where no direction applies.
/// </summary>
public enum TrendSentiment
{
    Unknown,
    None,
    Positive,
    Negative
}
