namespace BraraRen.DTO.HealthProgram.Activity;

/// <summary>
/// Contains known activity history entry kinds.
/// </summary>
public static class KnownActivityHistoryEntryKind
{
    /// <summary>Indicates an activity completion (e.g. enrolment etc.)</summary>
    public const string ActivityCompleted = "activity-completed";

    /// <summary>Indicates an activity notification.</summary>
    public const string ActivityNotified = "activity-notified";

    /// <summary>Indicates an invitation notification.</summary>
    public const string InvitationNotified = "invitation-notified";
}
