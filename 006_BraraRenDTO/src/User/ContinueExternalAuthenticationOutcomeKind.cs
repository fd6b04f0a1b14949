namespace BraraRen.DTO.User
{
    /// <summary>
    /// Unset is the zero value and distinct from Errored, so a default value reports no failure.
    /// </summary>
    public enum ContinueExternalAuthenticationOutcomeKind
    {
        Unset,
        Errored,
        AccountExists,
        AccountDoesNotExist,
        AccountDeactivated
    }
}
