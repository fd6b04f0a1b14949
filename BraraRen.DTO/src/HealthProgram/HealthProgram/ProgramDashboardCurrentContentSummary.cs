namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// PercentComplete defaults to 0 and the reference members default to null, so a zero percentage
/// alone doesn't show that progress was computed.
/// </summary>
public record ProgramDashboardCurrentContentSummary
{
    /// <summary>
    /// Percent complete based on progress
    /// </summary>
    public double PercentComplete { get; set; } = 0;
    
    /// <summary>
    /// The latest progress summary for the most recent progress update
    /// </summary>
    public HealthProgramProgressSummary? ProgressSummary { get; set; }
    
    /// <summary>
    /// The resolved content set for the client's current progress summary
    /// </summary>
    public ProgramContentSetWithCustomerStatus? CurrentContentSet { get; set; }
    
    /// <summary>
    /// True if the available content exceeds the progress. This may imply it's time to upgrade.
    /// </summary>
    public bool AvailableContentExceedsProgress { get; set; }
}
