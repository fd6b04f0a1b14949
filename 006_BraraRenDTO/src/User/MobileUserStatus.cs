namespace BraraRen.DTO.User
{
    /// <summary>
    /// Unset is the zero value, so an unclassified user reads as neither New nor Existing.
    /// </summary>
    public enum MobileUserStatus
    {
        Unset,
        New,
        Existing
    }
}
