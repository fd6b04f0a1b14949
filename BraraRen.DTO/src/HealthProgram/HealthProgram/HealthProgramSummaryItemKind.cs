namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Enumerates the kinds of summary items.
/// </summary>
public enum HealthProgramSummaryItemKind
{
    /// <summary>
    /// An unset item.
    /// </summary>
    Unset,

    /// <summary>
    /// An active invitation.
    /// </summary>
    ActiveInvitation,

    /// <summary>
    /// An expired invitation.
    /// </summary>
    ExpiredInvitation,

    /// <summary>
    /// An active program.
    /// </summary>
    ActiveProgram,

    /// <summary>
    /// A historic program.
    /// </summary>
    HistoricProgram
}
