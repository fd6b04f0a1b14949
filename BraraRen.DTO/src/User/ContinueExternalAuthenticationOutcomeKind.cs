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
        AccountDeactivated,

        // The names the app uses for the same outcomes.
        None = Unset,
        Error = Errored,
        // The account exists (CalledCreateAccount is already done): a returning user.
        CreateAccount = AccountExists,
        Authenticated = AccountExists,
        AcceptanceRequired = AccountExists,
        AccountCreated = AccountExists,
        // No account yet: the full onboarding, ending in create-account.
        RedirectLogin = AccountDoesNotExist,
        RequiresNicknameAndStore = AccountDoesNotExist,
        Deactivated = AccountDeactivated,
        DeactivatedUser = AccountDeactivated
    }
}
