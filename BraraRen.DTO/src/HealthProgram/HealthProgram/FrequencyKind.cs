namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Represents the possible values for the kind of a HealthProgram frequency.
/// </summary>
public enum FrequencyKind
{
    /// <summary>
    /// A day count frequency.
    /// </summary>
    Daily,

    /// <summary>
    /// A week count based frequency.
    /// </summary>
    Weekly,

    /// <summary>
    /// A month count based frequency.
    /// </summary>
    Monthly
}
