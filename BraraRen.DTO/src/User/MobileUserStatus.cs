namespace BraraRen.DTO.User
{
    /// <summary>
    /// Unset is the zero value, so an unclassified user reads as neither New nor Existing.
    /// </summary>
    public enum MobileUserStatus
    {
        Unset,
        New,
        Existing,

        // The names the app uses: a new user is greeted by name, an existing one welcomed back.
        Onboarded = New,
        RegisteredWithMe = Existing
    }
}
