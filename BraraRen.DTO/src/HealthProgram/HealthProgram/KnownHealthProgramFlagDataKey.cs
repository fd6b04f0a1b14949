namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Lists known flag data keys. Flags may have sets of these.
/// </summary>
public static class KnownHealthProgramFlagDataKey
{
    /// <summary>
    /// References a replacement invite. This will typically be a health program invite in the same domain that is active and expired on the server.
    /// </summary>
    public const string NewInvitationId = "new_invitation_id";

    /// <summary>
    /// References a replacement drug, the logical domain of the program should remain the same.
    /// </summary>
    public const string NewDrugName = "new_drug_name";
}
