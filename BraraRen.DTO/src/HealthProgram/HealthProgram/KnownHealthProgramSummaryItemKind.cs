namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Lists well known health program summary item kinds.
/// </summary>
public static class KnownHealthProgramSummaryItemKind
{
    /// <summary>
    /// An active invitation.
    /// </summary>
    public const string ActiveInvitation = "invitation";

    /// <summary>
    /// An historic invitation.
    /// </summary>
    public const string HistoricInvitation = "historic_invitation";

    /// <summary>
    /// An active instance.
    /// </summary>
    public const string ActiveInstance = "instance";

    /// <summary>
    /// A historic instance.
    /// </summary>
    public const string HistoricInstance = "historic_instance";
}
