namespace BraraRen.DTO.HealthProgram.Activity;

/// <summary>
/// Contains known activity kinds.
/// </summary>
public static class KnownActivityKind
{
    /// <summary>Indicates the kind of an activity that presents content.</summary>
    public const string Content = "content";

    /// <summary>Indicates that the activity is an enrolment activity.</summary>
    public const string Enrolment = "enrolment";
}
