namespace BraraRen.Mobile.Core.Screens.HealthProgram.Home
{
    /// <summary>
    /// The tabs of the health programs home screen, in display order; Invitations is the default.
    /// </summary>
    public enum HealthProgramHomeMode
    {
        Invitations,
        Active,
        History
    }
}
