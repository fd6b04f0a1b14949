namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Contains knowm health program flags.
/// </summary>
public static class KnownHealthProgramFlag
{
    /// <summary>
    /// Indicates that an active weight program invitation is preventing the invitation at hand being accepted.
    /// </summary>
    /// <seealso cref="KnownHealthProgramFlagDataKey.NewInvitationId"/>
    /// <seealso cref="KnownHealthProgramFlagDataKey.NewDrugName"/>
    /// <seealso cref="KnownHealthProgramKind.Weight"/>
    public const string ConflictingWeightProgramInvitation = "conflicting_weight_program_invitation";

    /// <summary>
    /// Indicates that an active weight program is preventing a rejoin of the secondary program.
    /// </summary>
    /// <seealso cref="KnownHealthProgramKind.Weight"/>
    public const string CannotRejoinDueToConflictingProgram = "cannot_rejoin_due_to_conflicting_program";
}
